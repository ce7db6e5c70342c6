/*
 * Base of all power-ups: permanent or expiring, advanced by Tick with the elapsed time.
 */
using System;

namespace Production_line.OfflineIncome
{
    public interface IPowerUp
    {
        bool IsPermanent { get; }
        bool HasExpired { get; }
        void Tick(TimeSpan timeSpan);
    }
}
