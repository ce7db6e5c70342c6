/*
 * Simulates how cars are built and sold over a span of offline time and reports the net income
 * after wages. SetConfiguration must run first, because it stores the production setup, the number
 * of seconds to simulate and the timestamp the simulation walks backwards from.
 * IncomeForOfflineTime runs the simulation directly and returns the result.
 * CalculateIncomeForOfflineTime runs it as a coroutine and passes income and wages to
 * OfflineIncomeManager at the end. Both choose a step size, compute wages and check that selling
 * or assembling is possible; each step then moves the shared timers back, sells a parked car when
 * due, repairs stands, may finish a car and ticks power-ups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Production_line.OfflineIncome;
using UnityEngine;

namespace Production_line.OfflineIncome
{
    public sealed class OfflineIncome : Singleton<OfflineIncome>
    {
        public static readonly float lowerPriceMultiplier = 0.2f;

        /// <summary>
        /// Returns the counter of the last entry in the subassembly list, or 0 when the list is
        /// empty. ProduceCar removes that last entry for every finished car, so the value always
        /// refers to the entry that is next in line.
        /// </summary>
        public int HowManyTimesMaterialsWereSubtractedForLastSubassembly()
        {
            return _productionConfiguration.Subassemblies.Count > 0 ? _productionConfiguration.Subassemblies.Last().howManyTimesMaterialsWereSubtracted : 0;
        }

        /// <summary>
        /// Rolls once per stand to decide whether it yields an ideal part, using the worker seated
        /// there on the given shift. Returns the number of successful rolls, from 0 up to the
        /// number of stands.
        /// </summary>
        private int GetIdealPartsNumber(WorkerShift shift)
        {
            decimal additionalStandQualityBonus = _productionConfiguration.PowerUpManager.GetTotalStandQualityBonus();
            int idealPartsNumber = 0;

            foreach (var stand in _productionConfiguration.Stands)
            {
                decimal chanceForIdealPart = stand.ChanceForIdealPart;
                AssemblyWorker worker = GetWorkerForStand(stand.Id, shift);
                var standQualityBonus = new decimal(0);
                if (worker != null)
                    standQualityBonus = worker.QualityStat;

                // Worker quality is on a percent scale, while the stand chance and the power-up
                // bonus are fractions. For example, a base of 0.5, quality 20 and a bonus of 0.05
                // give 0.75; a stand without a worker gets no quality term.
                chanceForIdealPart += standQualityBonus / 100;
                chanceForIdealPart += additionalStandQualityBonus;
                // NextDouble is below 1, so a combined chance of 1 or more always succeeds.
                bool isGoodPart = _random.NextDouble() <= (float) chanceForIdealPart;

                if (isGoodPart)
                    idealPartsNumber++;
            }

            return idealPartsNumber;
        }

        /// <summary>
        /// Workers store a stand number one higher than the stand's Id, so stand Id 0 matches a
        /// worker with standId 1. When several workers match, the first in the list wins; null
        /// means the stand is unstaffed on that shift.
        /// </summary>
        private AssemblyWorker GetWorkerForStand(int standId, WorkerShift shift)
        {
            if (_productionConfiguration.Workers.Any(_ => _.standId == standId + 1 && _.Shift == shift))
                return _productionConfiguration.Workers.First(_ => _.standId == standId + 1 && _.Shift == shift);
            return null;
        }

        private void TryToRepairStands()
        {
            // A maintenance person on any shift is enough, and while one exists every broken stand
            // is repaired on every step.
            if (IsMaintenancePersonPresent())
                foreach (var stand in _productionConfiguration.Stands)
                    if (stand.IsStandBroken())
                        stand.RepairStand();
        }

        /// <summary>
        /// Both entry points set this before simulating, and it is subtracted from the produced
        /// income; when wages exceed the income, the income reported is 0.
        /// </summary>
        [HideInInspector]
        public ulong workerExpenses;

        /// <summary>
        /// Added to the offline seconds only by the wage calculation that ignores shifts; it is
        /// separate from the speed-up time given to SetConfiguration.
        /// </summary>
        [HideInInspector]
        public int speedUpTimeInSeconds;

        /// <summary>
        /// When false, IsAnyStandBroken reports false, so cars are never parked with the
        /// broken-stand flag.
        /// </summary>
        [HideInInspector]
        public bool takeIntoConsiderationNumberOfUnitsProduced;
        
        [HideInInspector]
        public bool multiplySeconds = true;
        
        private ProductionConfiguration _productionConfiguration;
        private int _offlineSeconds;
        private int _speedUpSeconds;

        private DateTime _lastTimestamp;
        /// <summary>
        /// Seconds covered by one simulation step; it stays 1 until an entry point sets it, and
        /// GetShiftsSpanningTimeOffline counts in these steps.
        /// </summary>
        private int _offlineIncomeSecondUnit = 1;
        private readonly System.Random _random = new System.Random();

        private ulong _incomeProduced;
        private TimeSpan _offlineTimeRemaining;
        private TimeSpan _speedUpTimeRemaining;
        private DateTime _currentWorkingTimestamp;
        private const int WorkersPerShift = 5;
        
        private float _elapsedTimeSinceLastProduction;
        private float _elapsedTimeSinceLastSale;
        private ulong _incomeForOfflineTimeCalculated;
        private ulong _incomeForOfflineTicketCalculated;
        private const int MaximalWorkTimeInHours = 500;
        private TimeSpan _offlineTime;
        /// <summary>
        /// Remaining upgrade time during which no car is built; sales go on meanwhile.
        /// </summary>
        private TimeSpan _timeFreeze;

        private void OnFinishOfCalculatingOfflineIncome()
        {
            _incomeForOfflineTimeCalculated = _incomeProduced;
            OnIncomeForOfflineTimeWasCalculated();
        }

        /// <summary>
        /// Potrzebne do obliczania oflajnowego dochodu.
        /// </summary>
        /// <param name="productionConfiguration">Ustawienia produkcji</param>
        /// <param name="secondsToCalculate">Ilość sekund do obliczenia. W grze sekundy są razy 4.</param>
        /// <param name="lastTimestamp">Ostatni znacznik czasu. Jeżeli nie ustawiony, to będzie aktualny czas.</param> 
        /// <param name="speedUpTime">Pozostały czas uruchomienia przyśpieszenia.</param>
        public void SetConfiguration(ProductionConfiguration productionConfiguration, int secondsToCalculate, DateTime? lastTimestamp = null, int speedUpTime = 0)
        {
            _productionConfiguration = productionConfiguration;
            // With multiplySeconds on, 3600 real seconds become 14400 simulated seconds.
            _offlineSeconds = multiplySeconds ? GetSecondsInGame(secondsToCalculate) : secondsToCalculate;
            _speedUpSeconds = speedUpTime;
            _lastTimestamp = lastTimestamp.HasValue ? lastTimestamp.Value : DateTime.Now;
        }

        /// <summary>
        /// Oblicza ile samochodów oraz pieniędzy powstanie w czasie offline. Może trwać to długo.
        /// </summary>
        /// <param name="takeIntoConsiderationShifts">Czy uwzględnić zmiany pracowników przy liczeniu ich zarobków za offline time.</param>
        public void CalculateIncomeForOfflineTime(bool takeIntoConsiderationShifts = true)
        {
                // Step size is half the number of offline hours, at least 1, which keeps the loop
                // count bounded. For 10 hours (36000 seconds) it is 5, so the loop runs 7200
                // times. Convert.ToInt32 rounds halves to even, so 3 hours gives 1.5, rounded to
                // 2.
                _offlineIncomeSecondUnit = Mathf.Max(1, Convert.ToInt32(new TimeSpan(0, 0, _offlineSeconds).TotalHours / 2));

                // The shift-aware result is an int; Convert.ToUInt64 throws OverflowException if
                // it is negative.
                workerExpenses = takeIntoConsiderationShifts
                                 ? Convert.ToUInt64(CalculateWorkerExpenses())
                                 : CalculateWorkerExpensesDoNotTakeIntoConsiderationShifts();

                // When nothing can be sold or assembled, the manager still receives the wage
                // total, with income 0.
                if (!IsOfflineIncomePossible())
                {
                    _incomeForOfflineTimeCalculated = 0;
                    OnIncomeForOfflineTimeWasCalculated();
                }
                else
                {
                    // The result is reported from the coroutine's finally block, whether the loop
                    // runs out of time or stops early.
                    StartCoroutine(ProduceAndSellCarsCoroutine());
                }
        }

        /// <summary>
        /// Oblicza ile samochodów oraz pieniędzy powstanie w czasie offline.
        /// Musi zostać wywołane po <seealso cref="SetConfiguration"/>.
        /// </summary>
        /// <param name="takeIntoConsiderationShifts">Czy uwzględnić zmiany pracowników przy liczeniu ich zarobków za offline time.</param>
        /// <returns>Zwraca zarobki.</returns>
        public ulong IncomeForOfflineTime(bool takeIntoConsiderationShifts = true)
        {
            // Same step-size rule as CalculateIncomeForOfflineTime; it must be set before
            // IsOfflineIncomePossible counts shift time.
            _offlineIncomeSecondUnit = Mathf.Max(1, Convert.ToInt32(new TimeSpan(0, 0, _offlineSeconds).TotalHours / 2));

            workerExpenses = takeIntoConsiderationShifts
                             ? Convert.ToUInt64(CalculateWorkerExpenses())
                             : CalculateWorkerExpensesDoNotTakeIntoConsiderationShifts();

            if (!IsOfflineIncomePossible())
                return 0;
            
            ulong incomeProduced = ProduceAndSellCars();
            // Wages above the income give 0 rather than an unsigned underflow.
            if (workerExpenses > incomeProduced)
                return 0;
            
            return incomeProduced - workerExpenses;
        }

        /// <summary>
        /// Zwraca rozbicie czasu offline na zmiany pracowników.
        /// </summary>
        /// <returns>Rozbicie zmian podczas trwania incomeOffline.</returns>
        public IDictionary<WorkerShift, TimeSpan> GetShiftsSpanningTimeOffline()
        {
            var t = _lastTimestamp;
            var timeRemaining = new TimeSpan(0, 0, _offlineSeconds);

            int morningShift = 0;
            int afternoonShift = 0;
            int nightShift = 0;
            // Whole steps are counted, so the total can exceed the offline seconds by less than
            // one step. For example, 7 seconds with a step of 5 counts two steps, 10 seconds.
            while (timeRemaining > TimeSpan.Zero)
            {
                // The time moves back before the moment is classified, so the moment exactly at
                // the last timestamp is never counted.
                t -= TimeSpan.FromSeconds(_offlineIncomeSecondUnit);
                timeRemaining -= TimeSpan.FromSeconds(_offlineIncomeSecondUnit);
                WorkerShift shift = GetShiftCoveringDateTime(t);
                
                switch (shift)
                {
                    case WorkerShift.Morning:
                        morningShift++;
                        break;
                    
                    case WorkerShift.Afternoon:
                        afternoonShift++;
                        break;
                    
                    case WorkerShift.Night:
                        nightShift++;
                        break;
                    
                    default:
                        throw new ArgumentOutOfRangeException("Received non-existing shift: " + shift + "!");
                }
            }

            // All three shifts are always present, with zero for any shift the span never touched.
            var dictWithShifts = new Dictionary<WorkerShift, TimeSpan>
            {
                {
                    WorkerShift.Morning, TimeSpan.FromSeconds(morningShift * _offlineIncomeSecondUnit)
                },
                {
                    WorkerShift.Afternoon, TimeSpan.FromSeconds(afternoonShift * _offlineIncomeSecondUnit)
                },
                {
                    WorkerShift.Night, TimeSpan.FromSeconds(nightShift * _offlineIncomeSecondUnit)
                }
            };

            return dictWithShifts;
        }

        private static WorkerShift GetShiftCoveringDateTime(DateTime dateTime)
        {
            // Morning covers 06:00 up to 14:00, afternoon 14:00 up to 22:00, and night the rest,
            // across midnight. For example, 13:59:59 is morning and 14:00:00 is afternoon.
            var timeOfTheDay = dateTime - new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
            var seconds = timeOfTheDay.TotalSeconds;
            if (seconds >= 6 * 60 * 60 && seconds < 14 * 60 * 60)
                return WorkerShift.Morning;
            
            if (seconds >= 14 * 60 * 60 && seconds < 22 * 60 * 60)
                return WorkerShift.Afternoon;
            
            return WorkerShift.Night;
        }

        /// <summary>
        /// True when at least one shift that overlaps the offline span has a full crew. Shifts with
        /// no overlap are skipped, and an empty worker list returns false.
        /// </summary>
        private bool WereWorkersAvailable()
        {
            IDictionary<WorkerShift, TimeSpan> shifts = GetShiftsSpanningTimeOffline();
            if (_productionConfiguration.Workers.Count == 0)
                return false;

            shifts.TryGetValue(WorkerShift.Morning, out TimeSpan morning);
            shifts.TryGetValue(WorkerShift.Afternoon, out TimeSpan afternoon);
            shifts.TryGetValue(WorkerShift.Night, out TimeSpan night);

            bool morningAvailable = false;
            bool afternoonAvailable = false;
            bool nightAvailable = false;

            if (morning > TimeSpan.Zero)
            {
                morningAvailable = CheckShiftWasAvailableForWork(WorkerShift.Morning);
            }

            if (afternoon > TimeSpan.Zero)
            {
                afternoonAvailable = CheckShiftWasAvailableForWork(WorkerShift.Afternoon);
            }

            if (night > TimeSpan.Zero)
            {
                nightAvailable = CheckShiftWasAvailableForWork(WorkerShift.Night);
            }

            return (morningAvailable || afternoonAvailable || nightAvailable);
        }
        
        private void OnIncomeForOfflineTimeWasCalculated()
        {
            if (workerExpenses > _incomeForOfflineTimeCalculated)
                OfflineIncomeManager.Instance.OnOfflineIncomeWasCalculated(0, workerExpenses);
            else
                OfflineIncomeManager.Instance.OnOfflineIncomeWasCalculated(_incomeForOfflineTimeCalculated - workerExpenses, workerExpenses);
        }
        
        /// <summary>
        /// Sprawdza czy na danej zmianie jest pełny skład pracowników (bez konserwatorów).
        /// </summary>
        /// <param name="shift">Zmiana, którą sprawdzamy.</param>
        /// <returns>Czy zmiana była dostępna do pracy.</returns>
        private bool CheckShiftWasAvailableForWork(WorkerShift shift)
        {
            int numberOfAvailableWorkers 
                = _productionConfiguration.Workers.Count(_ => _.Shift == shift && !_.isMaintenancePerson);
            // Exactly five non-maintenance workers are required; four or six both mean the shift
            // was unavailable.
            return numberOfAvailableWorkers == WorkersPerShift;
        }
        
        private ulong ProduceAndSellCars()
        {
            StartOfProduceAndSellCars();

            // Stops early once no car can be built and none is left to sell, since later steps
            // could not change the income.
            while (_offlineTimeRemaining > TimeSpan.Zero)
            {
                if (_productionConfiguration.Storehouse.HasEnoughResourcesForCar(_productionConfiguration.ProducedCar.Type) == false &&
                    _productionConfiguration.Parking.IsEmpty())
                {
                    return _incomeProduced;
                }
                
                WorkOfProduceAndSellCars();
            }
            
            return _incomeProduced;
        }
        
        /// <summary>
        /// Korutyna, która produkuje i sprzedaje samochody.
        /// </summary>
        /// <returns>W wyniku tej korutyny, w pamięci są wyprodukowane samochody i pieniądze.</returns>
        private IEnumerator ProduceAndSellCarsCoroutine()
        {
            StartOfProduceAndSellCars();

            try
            {
                while (_offlineTimeRemaining > TimeSpan.Zero)
                {
                    if (_productionConfiguration.Storehouse.HasEnoughResourcesForCar(_productionConfiguration.ProducedCar.Type) == false &&
                        _productionConfiguration.Parking.IsEmpty())
                    {
                        yield break;
                    }
                    
                    WorkOfProduceAndSellCars();
                }
            }
            finally
            {
                OnFinishOfCalculatingOfflineIncome();
            }
        }

        /// <summary>
        /// Sprawdza czy offline można coś wyprodukować.
        /// </summary>
        /// <returns>Czy jest możliwość produkowania offline.</returns>
        public bool IsOfflineIncomePossible()
        {
            // Assembly needs a full crew on some overlapping shift, resources for one car and
            // every stand built; selling needs only a parked car, and either one is enough. The
            // step size and last timestamp must already be set.
            bool assemblyPossible = WereWorkersAvailable()
                                    && _productionConfiguration.Storehouse.HasEnoughResourcesForCar(_productionConfiguration.ProducedCar.Type)
                                    && _productionConfiguration.AreAllStandsBuilt();
            
            bool salesPossible = !(_productionConfiguration.Parking.IsEmpty());
            return salesPossible || assemblyPossible;
        }

        public static int GetSecondsInGame(int value)
        {
            return value * 4;
        }

        private bool IsAnyWorkerInTraining(WorkerShift shift, DateTime time)
        {
            return _productionConfiguration.Workers.Any(_ => _.Shift == shift && _.Trains(time));
        }

        private bool IsAnyStandBroken()
        {
            if (!takeIntoConsiderationNumberOfUnitsProduced)
                return false;

            return _productionConfiguration.Stands.Any(stand => stand.IsStandBroken());
        }

        private void ProduceCar(WorkerShift shift)
        {
            // At most one car is finished per step, and the surplus carries over. With a build
            // time of 12 and a step of 5, the timer reads 15 on the third step, a car is built and
            // 3 is kept, so the next car comes two steps later at 13.
            _elapsedTimeSinceLastProduction += _offlineIncomeSecondUnit;

            float timeNeededForCarProduction = _productionConfiguration.GetTimeNeededToProduceCar(shift);
            if (_elapsedTimeSinceLastProduction >= timeNeededForCarProduction)
            {
                _productionConfiguration.Storehouse.RemoveResourcesForCar(_productionConfiguration.ProducedCar.Type);
                
                if (_productionConfiguration.Subassemblies.Count > 0)
                    _productionConfiguration.Subassemblies.Remove(_productionConfiguration.Subassemblies.Last());

                var car = _productionConfiguration.ProducedCar;
                // The ideal-part count is rolled anew for each car, with the workers of the shift
                // passed in.
                car.SetIdealPartsNumber(GetIdealPartsNumber(shift));

                // The broken flag needs unit counting on, a broken stand and no maintenance
                // person. TryToRepairStands has already run in this step, so with maintenance
                // staff the flag stays false.
                _productionConfiguration.Parking.ParkCar(car, IsAnyStandBroken() && !IsMaintenancePersonPresent());
                _elapsedTimeSinceLastProduction -= timeNeededForCarProduction;

                foreach (var stand in _productionConfiguration.Stands)
                {
                    stand.OnUnitWasProduced();
                }
            }
        }

        private ulong TrySellCar()
        {
            // The sale timer advances only while a car is parked, so time with an empty parking
            // does not count toward the next sale.
            if (_productionConfiguration.Parking.IsEmpty())
                return 0;

            // The faster-selling bonus speeds up the timer: a step of 5 with a bonus of 0.2 adds 6
            // seconds.
            _elapsedTimeSinceLastSale += (float)(_offlineIncomeSecondUnit * (1 + _productionConfiguration.PowerUpManager.GetTotalFasterCarSellingBonus()));
            int timeToSale = _productionConfiguration.Parking.GetNextCarSellTime();
            if (_elapsedTimeSinceLastSale >= timeToSale)
            {
                // At most one car is sold per step, and the leftover time counts toward the next
                // sale.
                _elapsedTimeSinceLastSale -= timeToSale;
                long income = _productionConfiguration.Parking.SellCar();
                decimal additionalEarningBonus = _productionConfiguration.PowerUpManager.GetTotalEarningBonus();
                // The price is raised by the earning bonus and, while speed-up time remains, by
                // the bonus multiplier. For example, 1000 with a bonus of 0.1 and a multiplier of
                // 2 gives 2200.
                return (ulong) (income * (1 + additionalEarningBonus) *
                                (decimal) (_speedUpTimeRemaining > TimeSpan.Zero ? Bonuses.Instance.bonusToEarningsMultiplier : 1));
            }

            return 0;
        }

        private void StartOfProduceAndSellCars()
        {
            // Resets the run total and the timers from the configuration. The production and sale
            // timers are not reset here, so their contents carry into the next run on this
            // singleton.
            _incomeProduced = 0;
            _offlineTime = new TimeSpan(0, 0, _offlineSeconds);
            _offlineTimeRemaining = _offlineTime;
            _speedUpTimeRemaining = new TimeSpan(0, 0, _speedUpSeconds);
            // Production waits until the longest upgrade time has passed.
            _timeFreeze = _productionConfiguration.GetLongestUpgradeTime();
            _currentWorkingTimestamp = _lastTimestamp;
        }

        private void WorkOfProduceAndSellCars()
        {
            // The shift is taken before the timestamp moves back and selects the build time in
            // ProduceCar, while the training check below uses the moved timestamp.
            var shift = GetShiftCoveringDateTime(_currentWorkingTimestamp);

            _offlineTimeRemaining -= TimeSpan.FromSeconds(_offlineIncomeSecondUnit);
            // Speed-up time counts down in the same steps; once it is not above zero, sales lose
            // the multiplier.
            _speedUpTimeRemaining -= TimeSpan.FromSeconds(_offlineIncomeSecondUnit);
            _currentWorkingTimestamp -= TimeSpan.FromSeconds(_offlineIncomeSecondUnit);

            if (_productionConfiguration.ShouldSellCars)
                _incomeProduced += TrySellCar();
            if (_timeFreeze > TimeSpan.Zero)
                _timeFreeze -= TimeSpan.FromSeconds(_offlineIncomeSecondUnit);
            
            TryToRepairStands();

            bool productionActive = _timeFreeze <= TimeSpan.Zero;
            bool isAnotherResourceAvailable = _productionConfiguration.Storehouse.HasEnoughResourcesForCar(_productionConfiguration.ProducedCar.Type);
            // Building needs the upgrade freeze over, production enabled, resources for a car,
            // room on the parking and nobody on the current shift in training.
            if (productionActive && _productionConfiguration.ShouldProduceCars && isAnotherResourceAvailable &&
                !_productionConfiguration.Parking.IsFull() && !IsAnyWorkerInTraining(GetShiftCoveringDateTime(_currentWorkingTimestamp),
                    _currentWorkingTimestamp))
            {
                ProduceCar(shift);
            }

            // Power-ups tick once per step, whether or not a car was built or sold.
            _productionConfiguration.PowerUpManager.Tick(TimeSpan.FromSeconds(_offlineIncomeSecondUnit));
        }

        private bool IsMaintenancePersonPresent()
        {
            return _productionConfiguration.Workers.Any(_ => _.isMaintenancePerson);
        }

        /// <summary>
        /// Oblicza zarobki pracowników biorąc pod uwagę zmiany.
        /// </summary>
        /// <returns>Zarobki pracowników za czas offline.</returns>
        private int CalculateWorkerExpenses()
        {
            IDictionary<WorkerShift, TimeSpan> shifts = GetShiftsSpanningTimeOffline();
            // The configuration supplies the wage formula, which receives the time spent in each
            // shift and the offline seconds.
            return _productionConfiguration.WorkerExpensesFunction(shifts, _offlineSeconds);
        }

        private ulong CalculateWorkerExpensesDoNotTakeIntoConsiderationShifts()
        {
            ulong workerCost = 0;
            float secondsInDay = 86400f;

            foreach (var worker in _productionConfiguration.Workers)
            {
                // Salary is divided by seven to get a day rate, then scaled by the share of a day.
                // A salary of 700 gives 100 a day, and 43200 seconds without speed-up is half a
                // day, so 50. Each worker's share is rounded to the nearest whole number before
                // summing.
                float dailySalary = worker.GetSalary() / 7f;
                workerCost += Convert.ToUInt64(dailySalary * ((_offlineSeconds + speedUpTimeInSeconds) / secondsInDay));
            }

            // Records the total as paid wages on every call, so running an entry point twice
            // records the wages twice.
            HumanResources.Instance.AddPaidWages(workerCost);
            return workerCost;
        }
    }
}
