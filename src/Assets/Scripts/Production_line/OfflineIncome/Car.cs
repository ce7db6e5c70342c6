/*
 * Describes a car either as a new model priced from a static per-type table or as an old car with
 * a fixed sell value. The new-car constructor reads taps and five resource counts from CarTable
 * and derives production and selling time from the taps. GetCarSellValue turns the resource counts
 * into a price scaled by the number of ideal parts. The old-car constructor skips the table, and
 * the ideal-parts count can change later through SetIdealPartsNumber; it is read again on each
 * price query.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Production_line.OfflineIncome
{
    /// <summary>
    /// This class looks quite complicated for a structure that only has public fields that are more than often used
    /// anyway, but we might need it somewhere down the line
    /// </summary>
    public class Car
    {
        /// <summary>
        /// Assigned only by the table constructor; for an old car it keeps the enum's default
        /// value.
        /// </summary>
        public readonly CarType Type;
        /// <summary>
        /// Equals SecondsToProducePerStand for table cars and comes straight from the caller for
        /// old cars.
        /// </summary>
        public readonly int SecondsToSell;
        /// <summary>
        /// Three seconds per tap from CarTable, so Compact with 20 taps gives 60 seconds; stays
        /// zero for old cars.
        /// </summary>
        public readonly int SecondsToProducePerStand;
        /// <summary>
        /// Divisor in GetCarSellValue: with this many ideal parts the price reaches the gold value.
        /// </summary>
        private const int MaxIdealParts = 5;

        /// <summary>
        /// Not readonly, unlike the other per-car fields, because SetIdealPartsNumber can overwrite
        /// it after construction.
        /// </summary>
        private int _numOfIdealParts;
        /// <summary>
        /// Chooses between the fixed old-car price and the resource-based price in GetCarSellValue.
        /// </summary>
        private readonly bool _isOldCar;
        private readonly int _oldCarSellValue;

        /// <summary>
        /// Don't access this constructor's fields if the car is old! Use GetCarSellValue instead, they differ
        /// </summary>
        public Car(int secondsToSell, int oldCarSellValue)
        {
            SecondsToSell = secondsToSell;
            // Only SecondsToSell and the old-car price are set here; Type,
            // SecondsToProducePerStand, the resource counts and the ideal-parts count keep their
            // default values.
            _isOldCar = true;
            _oldCarSellValue = oldCarSellValue;
        }

        /// <summary>
        /// Per-unit resource counts copied from CarTable; GetTotalResourceCost weights them 200,
        /// 100, 300, 200 and 200.
        /// </summary>
        private readonly int _firstResource;
        private readonly int _secondResource;
        private readonly int _thirdResource;
        private readonly int _fourthResource;
        private readonly int _fifthResource;


        /// <summary>
        /// Static and shared by every Car; the field reference is readonly but the nested
        /// dictionaries can still be changed. Each row holds the taps that set timing and the five
        /// resource counts that set price. A type with no row, or a row missing any of the six
        /// keys, makes the table constructor throw KeyNotFoundException from the dictionary
        /// indexer.
        /// </summary>
        public static readonly Dictionary<CarType, Dictionary<CarParams, int>> CarTable =
            new Dictionary<CarType, Dictionary<CarParams, int>>
            {
                {
                    CarType.Compact,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 20},
                        {CarParams.FirstResource, 1},
                        {CarParams.SecondResource, 1},
                        {CarParams.ThirdResource, 1},
                        {CarParams.FourthResource, 1},
                        {CarParams.FifthResource, 1}
                    }
                },
                {
                    CarType.Sedan,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 30},
                        {CarParams.FirstResource, 2},
                        {CarParams.SecondResource, 2},
                        {CarParams.ThirdResource, 1},
                        {CarParams.FourthResource, 2},
                        {CarParams.FifthResource, 2}
                    }
                },
                {
                    CarType.Hatchback,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 40},
                        {CarParams.FirstResource, 2},
                        {CarParams.SecondResource, 3},
                        {CarParams.ThirdResource, 2},
                        {CarParams.FourthResource, 3},
                        {CarParams.FifthResource, 3}
                    }
                },
                {
                    CarType.Minivan,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 50},
                        {CarParams.FirstResource, 4},
                        {CarParams.SecondResource, 4},
                        {CarParams.ThirdResource, 2},
                        {CarParams.FourthResource, 4},
                        {CarParams.FifthResource, 4}
                    }
                },
                {
                    CarType.Coupe,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 60},
                        {CarParams.FirstResource, 5},
                        {CarParams.SecondResource, 5},
                        {CarParams.ThirdResource, 3},
                        {CarParams.FourthResource, 6},
                        {CarParams.FifthResource, 5}
                    }
                },
                {
                    CarType.Combi,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 80},
                        {CarParams.FirstResource, 7},
                        {CarParams.SecondResource, 7},
                        {CarParams.ThirdResource, 5},
                        {CarParams.FourthResource, 8},
                        {CarParams.FifthResource, 7}
                    }
                },
                {
                    CarType.Cabriolet,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 100},
                        {CarParams.FirstResource, 10},
                        {CarParams.SecondResource, 10},
                        {CarParams.ThirdResource, 6},
                        {CarParams.FourthResource, 10},
                        {CarParams.FifthResource, 10}
                    }
                },
                {
                    CarType.Suv,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 120},
                        {CarParams.FirstResource, 12},
                        {CarParams.SecondResource, 13},
                        {CarParams.ThirdResource, 8},
                        {CarParams.FourthResource, 12},
                        {CarParams.FifthResource, 13}
                    }
                },
                {
                    CarType.Limousine,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 140},
                        {CarParams.FirstResource, 15},
                        {CarParams.SecondResource, 15},
                        {CarParams.ThirdResource, 10},
                        {CarParams.FourthResource, 16},
                        {CarParams.FifthResource, 16}
                    }
                },
                {
                    CarType.Offroad,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 160},
                        {CarParams.FirstResource, 19},
                        {CarParams.SecondResource, 18},
                        {CarParams.ThirdResource, 13},
                        {CarParams.FourthResource, 17},
                        {CarParams.FifthResource, 20}
                    }
                },
                {
                    CarType.Van,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 180},
                        {CarParams.FirstResource, 23},
                        {CarParams.SecondResource, 22},
                        {CarParams.ThirdResource, 15},
                        {CarParams.FourthResource, 22},
                        {CarParams.FifthResource, 25}
                    }
                },
                {
                    CarType.Lcv,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 200},
                        {CarParams.FirstResource, 29},
                        {CarParams.SecondResource, 26},
                        {CarParams.ThirdResource, 19},
                        {CarParams.FourthResource, 27},
                        {CarParams.FifthResource, 30}
                    }
                },
                {
                    CarType.Truck,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 220},
                        {CarParams.FirstResource, 35},
                        {CarParams.SecondResource, 33},
                        {CarParams.ThirdResource, 22},
                        {CarParams.FourthResource, 33},
                        {CarParams.FifthResource, 32}
                    }
                },
                {
                    CarType.Pickup,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 240},
                        {CarParams.FirstResource, 41},
                        {CarParams.SecondResource, 39},
                        {CarParams.ThirdResource, 25},
                        {CarParams.FourthResource, 38},
                        {CarParams.FifthResource, 39}
                    }
                },
                {
                    CarType.LargeCoupe,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 260},
                        {CarParams.FirstResource, 45},
                        {CarParams.SecondResource, 44},
                        {CarParams.ThirdResource, 30},
                        {CarParams.FourthResource, 45},
                        {CarParams.FifthResource, 47}
                    }
                },
                {
                    CarType.Dumper,
                    new Dictionary<CarParams, int>
                    {
                        {CarParams.Taps, 290},
                        {CarParams.FirstResource, 55},
                        {CarParams.SecondResource, 54},
                        {CarParams.ThirdResource, 37},
                        {CarParams.FourthResource, 57},
                        {CarParams.FifthResource, 54}
                    }
                }
            };


        public Car(CarType type, int idealParts = 0)
        {
            Type = type;
            var taps = CarTable[type][CarParams.Taps];

            // Production and selling take the same time, 3 × taps seconds, so Sedan with 30 taps
            // gives 90 seconds for each.
            SecondsToProducePerStand = 3 * taps;
            SecondsToSell = SecondsToProducePerStand;

            _firstResource = CarTable[type][CarParams.FirstResource];
            _secondResource = CarTable[type][CarParams.SecondResource];
            _thirdResource = CarTable[type][CarParams.ThirdResource];
            _fourthResource = CarTable[type][CarParams.FourthResource];
            _fifthResource = CarTable[type][CarParams.FifthResource];

            _isOldCar = false;
            // Stored without a range check; the default of 0 prices the car at the bronze value.
            _numOfIdealParts = idealParts;
        }

        public int GetCarSellValue()
        {
            if (_isOldCar)
            {
                return _oldCarSellValue;
            }

            var totalResourceCost = GetTotalResourceCost();

            // Bronze is twice and gold four times the resource cost, and ideal parts interpolate
            // linearly between them.
            var bronzeValue = totalResourceCost * 2;
            var goldValue = totalResourceCost * 4;
            // Multiplying before the integer division keeps precision, though any remainder is
            // dropped. Example for Compact, whose cost is 1000: bronze is 2000 and gold 4000, so
            // three ideal parts add 2000 × 3 / 5 = 1200, giving 3200; five give exactly 4000.
            var idealPartsValue = (goldValue - bronzeValue) * _numOfIdealParts / MaxIdealParts;

            var resultValue = bronzeValue + idealPartsValue;
            return resultValue;
        }

        public int GetNumOfIdealParts()
        {
            return _numOfIdealParts;
        }

        /// <summary>
        /// Takes the count as given; the next GetCarSellValue call uses it, and it has no effect on
        /// an old car's price.
        /// </summary>
        public void SetIdealPartsNumber(int num)
        {
            _numOfIdealParts = num;
        }

        /// <summary>
        /// Weighted sum of the five counts: the second resource costs 100, the third 300 and the
        /// rest 200 each. Compact's single units give 200 + 100 + 300 + 200 + 200 = 1000, and
        /// Sedan's 2, 2, 1, 2, 2 give 1700.
        /// </summary>
        private int GetTotalResourceCost() 
        {
            return _firstResource * 200 + _secondResource * 100 + _thirdResource * 300 + _fourthResource * 200 +
                   _fifthResource * 200;
        }
    }
}
