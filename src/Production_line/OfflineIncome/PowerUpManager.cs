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
            m_powerUps = m_powerUps.Where(d => d.HasExpired == false).ToList();
            m_activeTemporaryUps = m_powerUps.Where(d => !d.IsPermanent).ToList();
            m_hasActiveTemporaryUps = m_activeTemporaryUps.Any();
        }

        public decimal GetTotalEarningBonus()
        {
            return m_powerUps.Where(A => A is IEarningPowerUp).Sum(A => ((IEarningPowerUp) A).GetEarningBonus());
        }

        public decimal GetTotalStandQualityBonus()
        {
            return m_powerUps.Where(A => A is IStandQualityPowerUp).Sum(A => ((IStandQualityPowerUp) A).GetStandQualityBonus());
        }

        public decimal GetTotalCheaperResourcesBonus()
        {
            return m_powerUps.Where(A => A is ICheaperResourcesPowerUp).Sum(A => ((ICheaperResourcesPowerUp) A).GetResourcesCostBonus());
        }

        public decimal GetTotalFasterCarSellingBonus()
        {
            return m_powerUps.Where(A => A is IFasterCarSellingPowerUp).Sum(A => ((IFasterCarSellingPowerUp) A).GetCarSellingBonus());
        }

        public decimal GetTotalFasterCarProductionBonus()
        {
            return m_powerUps.Where(A => A is IFasterCarProductionPowerUp).Sum(A => ((IFasterCarProductionPowerUp) A).GetCarProductionBonus());
        }

        public IEnumerable<IPowerUp> GetPowerUps() => m_powerUps;
    }
}
