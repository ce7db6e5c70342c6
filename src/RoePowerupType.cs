/// <summary>
/// Four Roe powerup kinds, for selling, production and car prices.
/// </summary>
public enum RoePowerupType
{
    FasterCarsSelling, FasterCarsProduction, MoreExpensiveCars, InstantSellCars
}
