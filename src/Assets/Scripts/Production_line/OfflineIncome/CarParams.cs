/*
 * Names of a car's parameters: its taps and five resources.
 */
namespace Assets.Scripts.Production_line.OfflineIncome
{
    public enum CarParams
    {
        Taps, FirstResource, SecondResource, ThirdResource, FourthResource, FifthResource
    }
}
