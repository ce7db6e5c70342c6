/*
 * A power-up that speeds up car production by a decimal bonus.
 */
namespace Production_line.OfflineIncome
{
    public interface IFasterCarProductionPowerUp : IPowerUp
    {
        decimal GetCarProductionBonus();
    }
}
