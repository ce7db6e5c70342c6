/*
 * Keeps cars in a first-in, first-out queue capped at a fixed size. Cars are parked either bare,
 * wrapped with a null second field and an optional lower-price flag, or as ready-made containers.
 * Both ways throw ParkingFullException once the count reaches the size. SellCar removes the oldest
 * car and returns its value, scaled by OfflineIncome.lowerPriceMultiplier when the car was
 * flagged. Callers check IsEmpty first, since SellCar and GetNextCarSellTime throw
 * InvalidOperationException on an empty queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Production_line.OfflineIncome;

namespace Production_line.OfflineIncome
{
    public class Parking
    {
        private int Size { get; set; }

        private readonly Queue<CarContainer> parkingQueue;

        public Parking(int size = 10)
        {
            Size = size;
            // Size is only an initial capacity for the queue; IsFull is what enforces the cap.
            parkingQueue = new Queue<CarContainer>(Size);
        }

        public void ParkCar(Car car, bool lowerPrice = false)
        {
            if (IsFull())
            {
                throw new ParkingFullException(
                    "Cannot park another car, parking is full, current parking size: " + parkingQueue.Count +
                    ", tried to park car: " + car);
            }

            parkingQueue.Enqueue(new CarContainer(car, null, lowerPrice));
        }

        public void ParkCar(CarContainer carContainer)
        {
            if (IsFull())
            {
                throw new ParkingFullException(
                    "Cannot park another car, parking is full, current parking size: " + parkingQueue.Count +
                    ", tried to park car: " + carContainer);
            }

            parkingQueue.Enqueue(carContainer);
        }

        /// <returns>Amount of money for car just sold.</returns>
        public long SellCar()
        {
            var carContainer = parkingQueue.Dequeue();
            // Convert.ToInt64 rounds the float to the nearest whole number rather than truncating,
            // so a value of 999.6 returns 1000.
            return Convert.ToInt64(carContainer.car.GetCarSellValue() *
                                   (carContainer.lowerPrice ? OfflineIncome.lowerPriceMultiplier : 1f));
        }

        public int GetNextCarSellTime()
        {
            return parkingQueue.Peek().car.SecondsToSell;
        }

        public bool IsEmpty()
        {
            return parkingQueue.Count == 0;
        }

        public bool IsFull()
        {
            return parkingQueue.Count == Size;
        }

        public int GetNumParkedCars()
        {
            return parkingQueue.Count;
        }

        public List<CarContainer> GetParkedCars()
        {
            return parkingQueue.ToList();
        }
    }
}
