/// <summary>
/// Why the player left a company: kicked out, or the company was dissolved.
/// </summary>
public enum LeavingCompanyInformation
{
	KickedOutFromCompany, CompanyWasDissolved
}
