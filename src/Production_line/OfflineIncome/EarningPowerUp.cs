/*
 * Power-up holding a fixed earning bonus that never changes after construction; a zero
 * secondsRemaining makes it permanent in the base.
 */
namespace Production_line.OfflineIncome
{
    public class EarningPowerUp : PowerUp, IEarningPowerUp
    {
        private readonly decimal earningBonus;

        public decimal GetEarningBonus()
        {
            return earningBonus;
        }

        public EarningPowerUp(decimal bonus, int secondsRemaining = 0) : base(secondsRemaining)
        {
            earningBonus = bonus;
        }
    }
}
