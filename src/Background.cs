/// <summary>
/// Backgrounds a panel can be shown on; PanelManager.ShowPanel takes one, as CompanyChat passes
/// LargeWithTabs, and Hidden is the default value.
/// </summary>
public enum Background
{
    Hidden, Large, Black91, BlackOpacity50, Blue, CharacterCreation, CvsHere, Dark, DarkBlue, Dim,
    LargeMovedToLeft, LargeRectangular, LargeWithTabs, MediumOrange, MediumRectangular, MediumToLarge,
    MediumWithDollars, Metal, Multicolor, SemiTransparent, Small, SmallMultiColor, SmallRectangular,
    SmallToMedium, Stand, Tasks, TasksFinished, VerySmall
}
