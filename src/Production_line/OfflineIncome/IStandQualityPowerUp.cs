/*
 * A power-up that raises stand quality by a decimal bonus.
 */
namespace Production_line.OfflineIncome
{
    public interface IStandQualityPowerUp : IPowerUp
    {
        decimal GetStandQualityBonus();
    }
}
