/*
 * Holds a collection of power-ups, advances only the non-permanent ones over time, drops any that
 * report expiry, and sums each kind of bonus across those that remain. The constructor and each
 * tick that finds temporary power-ups rebuild a cached list of them and a flag saying whether any
 * exist. Bonus totals re-read the current collection on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Production_line.OfflineIncome
{
    public class PowerUpManager
    {
        private IEnumerable<IPowerUp> m_powerUps;
        private List<IPowerUp> m_activeTemporaryUps;
        
        private bool m_hasActiveTemporaryUps;
        
        public PowerUpManager(IEnumerable<IPowerUp> powerUps)
        {
            m_powerUps = powerUps;
            m_activeTemporaryUps = m_powerUps.Where(d => !d.IsPermanent).ToList();
            m_hasActiveTemporaryUps = m_activeTemporaryUps.Any();
        }

        public static PowerUpManager GetEmptyManager()
        {
            return new PowerUpManager(new List<IPowerUp>());
        }
        
        
        public void Tick(TimeSpan deltaTime)
        {
            // The flag is only recomputed after a tick that had temporary power-ups, so once none
            // remain, expiry is no longer checked for any power-up, permanent ones included.
            if (m_hasActiveTemporaryUps == false)
            {
                return;
            }

            foreach (var powerUp in m_activeTemporaryUps)
            {
                powerUp.Tick(deltaTime);
            }
            
            ClearExpiredPowerUps();
        }
        
        private void ClearExpiredPowerUps()
        {
            // Permanent power-ups that report HasExpired are removed here as well; the temporary
            // list and flag are then rebuilt from the survivors.
            m_powerUps = m_powerUps.Where(d => d.HasExpired == false).ToList();
            m_activeTemporaryUps = m_powerUps.Where(d => !d.IsPermanent).ToList();
            m_hasActiveTemporaryUps = m_activeTemporaryUps.Any();
        }

        public decimal GetTotalEarningBonus()
        {
            // Only power-ups implementing IEarningPowerUp count, and with none the sum is 0;
            // bonuses of 0.1 and 0.25 give 0.35. The other totals work the same way for their own
            // interface.
            return m_powerUps.Where(powerUp => powerUp is IEarningPowerUp).Sum(powerUp => ((IEarningPowerUp) powerUp).GetEarningBonus());
        }

        public decimal GetTotalStandQualityBonus()
        {
            return m_powerUps.Where(powerUp => powerUp is IStandQualityPowerUp).Sum(powerUp => ((IStandQualityPowerUp) powerUp).GetStandQualityBonus());
        }

        public decimal GetTotalCheaperResourcesBonus()
        {
            return m_powerUps.Where(powerUp => powerUp is ICheaperResourcesPowerUp).Sum(powerUp => ((ICheaperResourcesPowerUp) powerUp).GetResourcesCostBonus());
        }

        public decimal GetTotalFasterCarSellingBonus()
        {
            return m_powerUps.Where(powerUp => powerUp is IFasterCarSellingPowerUp).Sum(powerUp => ((IFasterCarSellingPowerUp) powerUp).GetCarSellingBonus());
        }

        public decimal GetTotalFasterCarProductionBonus()
        {
            return m_powerUps.Where(powerUp => powerUp is IFasterCarProductionPowerUp).Sum(powerUp => ((IFasterCarProductionPowerUp) powerUp).GetCarProductionBonus());
        }

        public IEnumerable<IPowerUp> GetPowerUps() => m_powerUps;
    }
}
