/*
 * A power-up that raises earnings by a decimal bonus.
 */
namespace Production_line.OfflineIncome
{
    public interface IEarningPowerUp : IPowerUp
    {
        decimal GetEarningBonus();
    }
}
