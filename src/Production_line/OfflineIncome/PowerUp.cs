/*
 * Base countdown for timed bonuses: the constructor fixes the duration, and Tick, called
 * repeatedly by the owner, drains it until HasExpired is raised.
 */
using System;

namespace Production_line.OfflineIncome
{
    public abstract class PowerUp : IPowerUp
    {
        public bool IsPermanent { get; set; }
        public TimeSpan TimeRemaining { get; private set; }
        public bool HasExpired { get; private set; }
        
        protected PowerUp(int secondsRemaining = 0)
        {
            if (secondsRemaining < 0)
            {
                throw new ArgumentOutOfRangeException($"secondsRemaining cannot be lower than 0, given: {secondsRemaining}");
            }
            if (secondsRemaining == 0)
            {
                TimeRemaining = TimeSpan.Zero;
                IsPermanent = true;
            }
            else
            {
                // Positive durations pass through OfflineIncome.GetSecondsInGame before becoming a
                // TimeSpan.
                TimeRemaining = TimeSpan.FromSeconds((double)OfflineIncome.GetSecondsInGame(secondsRemaining));
                IsPermanent = false;
            }
        }


        public void Tick(TimeSpan timeSpan)
        {
            if (IsPermanent)
                return;

            // Expiry is flagged only on the tick after time reaches zero: with 5s left, Tick(5s)
            // leaves 0, and the next Tick sets HasExpired.
            if (TimeRemaining <= TimeSpan.Zero)
            {
                HasExpired = true;
                return;
            }

            TimeRemaining -= timeSpan;
        }
    }
}
