/*
 * A power-up that speeds up car selling by a decimal bonus.
 */
namespace Production_line.OfflineIncome
{
    public interface IFasterCarSellingPowerUp : IPowerUp
    {
        decimal GetCarSellingBonus();
    }
}
