/// <summary>
/// The five company tabs; Company.selectedTab records which one is shown.
/// </summary>
public enum CompanyTabs
{
    Members, Chat, Tasks, Upgrades, Options
}
