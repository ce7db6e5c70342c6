/// <summary>
/// Buildings that can be upgraded: the parking or the storehouse.
/// </summary>
public enum UpgradeBuildingType
{
    Parking, Storehouse
}
