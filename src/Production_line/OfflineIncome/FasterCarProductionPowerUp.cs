/*
 * Power-up carrying a fixed car-production bonus read through GetCarProductionBonus; duration
 * handling, including permanence when secondsRemaining is zero, lives in the PowerUp base.
 */
namespace Production_line.OfflineIncome
{
    public class FasterCarProductionPowerUp : PowerUp, IFasterCarProductionPowerUp
    {
        private readonly decimal carProductionBonus;

        public decimal GetCarProductionBonus()
        {
            return carProductionBonus;
        }

        public FasterCarProductionPowerUp(decimal bonus, int secondsRemaining = 0) : base(secondsRemaining)
        {
            carProductionBonus = bonus;
        }
    }
}
