namespace Assets.Scripts.Production_line.OfflineIncome
{
    public enum CarParams
    {
        Name, Taps, FirstResource, SecondResource, ThirdResource, FourthResource, FifthResource, ProductionCost,
        ProductionSpeed
    }
}
