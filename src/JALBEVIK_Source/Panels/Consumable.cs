// Limits of consumables (a car's tank of gas is filled in percent)
public static class Consumable
{
    public const int MaxPercantage = 100;
}
