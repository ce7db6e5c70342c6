/// <summary>
/// Four kite powerup kinds: raw materials, building upgrades, tap power and fans.
/// </summary>
public enum KitePowerupType
{
    CheaperRawMaterials, CheaperBuildingsUpgrade, HigherTapPower, MoreFans
}
