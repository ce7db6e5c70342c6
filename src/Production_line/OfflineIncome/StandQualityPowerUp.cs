/*
 * Power-up carrying a fixed stand-quality bonus; the base class turns secondsRemaining into a
 * countdown, or marks it permanent when zero.
 */
namespace Production_line.OfflineIncome
{
    public class StandQualityPowerUp : PowerUp, IStandQualityPowerUp
    {
        private readonly decimal standQualityBonus;

        public decimal GetStandQualityBonus()
        {
            return standQualityBonus;
        }

        public StandQualityPowerUp(decimal bonus, int secondsRemaining = 0) : base(secondsRemaining)
        {
            standQualityBonus = bonus;
        }
    }
}
