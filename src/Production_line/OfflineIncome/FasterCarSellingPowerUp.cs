/*
 * Power-up carrying a fixed car-selling bonus; the value is set once in the constructor, while
 * countdown and expiry come from PowerUp.Tick.
 */
namespace Production_line.OfflineIncome
{
    public class FasterCarSellingPowerUp : PowerUp, IFasterCarSellingPowerUp
    {
        private readonly decimal carSellingBonus;
        
        public decimal GetCarSellingBonus()
        {
            return carSellingBonus;
        }

        public FasterCarSellingPowerUp(decimal bonus, int secondsRemaining = 0) : base(secondsRemaining)
        {
            carSellingBonus = bonus;
        }
    }
}
