/*
 * Sixteen kinds of car, Compact to Dumper, in one enum.
 */
namespace Assets.Scripts.Production_line.OfflineIncome
{
    public enum CarType
    {
        Compact, Sedan, Hatchback, Minivan, Coupe, Combi, Cabriolet, Suv, Limousine, Offroad, Van, Lcv, Truck, Pickup,
        LargeCoupe, Dumper
    }
}
