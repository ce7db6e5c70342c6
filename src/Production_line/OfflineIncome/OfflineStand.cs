/*
 * Tracks one stand's state: whether it is built, how long an upgrade has left, its chance for an
 * ideal part, and a count of produced units. Each OnUnitWasProduced call raises the count. Once
 * the count reaches the break threshold the stand reports broken until RepairStand resets the
 * count to zero.
 */
using System;
using UnityEngine;

namespace Production_line.OfflineIncome
{
    public class OfflineStand
    {
        public int Id { get; private set; }
        public TimeSpan UpgradeTimeRemaining { get; private set; }
        public decimal ChanceForIdealPart { get; private set; }
        private readonly bool _isBuilt;
        private int _unitsProduced;
        private int _unitsToBreakStand;
        
        public int GetUnitsProduced()
        {
            return _unitsProduced;
        }

        public void OnUnitWasProduced()
        {
            _unitsProduced++;
        }

        public bool IsStandBroken()
        {
            // With the default threshold of zero, the stand reports broken right away, even before
            // any unit is produced.
            return _unitsProduced >= _unitsToBreakStand;
        }

        public void RepairStand()
        {
            _unitsProduced = 0;
        }

        public bool IsBuilt()
        {
            return _isBuilt;
        }

        public bool IsUpgrading()
        {
            // A zero or negative remaining time counts as not upgrading.
            return UpgradeTimeRemaining > TimeSpan.Zero;
        }

        public OfflineStand(
            int id,
            bool isBuilt,
            TimeSpan upgradeTimeRemaining,
            decimal chanceForIdealPart = 0,
            int unitsToBreakStand = 0,
            int unitsProduced = 0)
        {
            // Values above 0.5 are clamped to 0.49, so 0.8 becomes 0.49, while exactly 0.5 passes
            // through unchanged.
            if (chanceForIdealPart > 0.5M) chanceForIdealPart = 0.49M;
            if (chanceForIdealPart < 0 || chanceForIdealPart > 0.5M)
            {
                throw new ArgumentOutOfRangeException(
                    $"chanceForIdealPart must be in range <0f; 0.5f> but was {chanceForIdealPart}"
                );
            }
            
            Id = id;
            UpgradeTimeRemaining = upgradeTimeRemaining;
            _isBuilt = isBuilt;
            ChanceForIdealPart = chanceForIdealPart;
            _unitsProduced = unitsProduced;
            _unitsToBreakStand = unitsToBreakStand;
        }
    }
}
