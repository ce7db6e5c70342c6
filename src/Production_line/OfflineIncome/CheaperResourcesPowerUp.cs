/*
 * Power-up holding a fixed resource-cost bonus; omitting secondsRemaining, or passing 0, makes it
 * permanent through the PowerUp base.
 */
namespace Production_line.OfflineIncome
{
    public class CheaperResourcesPowerUp : PowerUp, ICheaperResourcesPowerUp
    {
        private readonly decimal resourcesCostBonus;

        public decimal GetResourcesCostBonus() => resourcesCostBonus;

        public CheaperResourcesPowerUp(decimal bonus, int secondsRemaining = 0) : base(secondsRemaining)
        {
            resourcesCostBonus = bonus;
        }
    }
}
