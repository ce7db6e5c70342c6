/*
 * A power-up that makes resources cheaper by a decimal bonus.
 */
namespace Production_line.OfflineIncome
{
    public interface ICheaperResourcesPowerUp : IPowerUp
    {
        decimal GetResourcesCostBonus();
    }
}
