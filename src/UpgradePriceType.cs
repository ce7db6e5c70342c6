/// <summary>
/// Two upgrade pricing schemes: crystals or a fixed number of points.
/// </summary>
public enum UpgradePriceType
{
    EachSubsequentAmountOfCrystalsAddedOne, FixedNumberOfPoints
}
