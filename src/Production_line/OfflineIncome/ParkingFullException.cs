/*
 * Signals a park attempt on a full Parking; the constructors pass the message and the inner
 * exception through to Exception.
 */
using System;

namespace Production_line.OfflineIncome
{
    public class ParkingFullException : Exception
    {
        public ParkingFullException()
        {
        }

        public ParkingFullException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public ParkingFullException(string message)
            : base(message)
        {
        }
    }
}
