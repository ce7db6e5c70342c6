/// <summary>
/// Eight kinds of company upgrade, from more fans to faster manufacturing.
/// </summary>
public enum CompanyUpgradeType
{
    MoreFans, CheaperRawMaterials, FasterCarSelling, SellingCarsAtHigherPrices, LargerCompanysHeadOffice,
    HigherStandAccuracy, BetterCandidatesForJobs, FasterManufacturing
}
