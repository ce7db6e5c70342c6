using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Production_line.OfflineIncome;

namespace Production_line.OfflineIncome
{
	/// This class is meant to represent the state of the factory (stands, parking, storehouse, workers). It is independent of the rest of
	/// the game. It is also designed in such a way so that it's easy to serialize.
	public sealed class ProductionConfiguration
	{
		private List<AssemblyWorker> _workers;
		public WorkerExpenses WorkerExpensesFunction;
		private Parking _parking;
		
		/// This is the variable that specifies what the currently produced car is going to be, it's only purpose is to satisfy the
		/// condition of having car/subcar left to produce, the actual production is determined both by the data in this and other
		/// classes
		private Car _producedCar;
		
		private OfflineStorehouse _storehouse;

		/// This is the variable that specifies what kind of car is going to be produced when the storehouse of cars is empty
		public readonly bool ShouldProduceCars;
		
		/// This is the second part of the variable that specifies the type of the produced car. If true, the other bool doesn't matter
		public bool ShouldSellCars;
		
		/// The variable that specifies what the current states of power ups is.
		private PowerUpManager _powerUpManager;
		
		/// The configuration of the subassemblies. 
		private List<SubassemblyData> _subassemblies;

		/// The number of total stands doesn't change over the course of the game. The subassemblies are always assigned to these stands.
		private IEnumerable<OfflineStand> _stands;
		
		
		/// <summary>
		/// Receives each shift's share of the offline time and the offline seconds, in-game when
		/// OfflineIncome multiplies them; returns the wage cost.
		/// </summary>
		public delegate int WorkerExpenses(IDictionary<WorkerShift, TimeSpan> shiftCountMap, int secondsSinceLastTimeChecked);
		
		public List<AssemblyWorker> Workers
		{
			get => _workers;
			set => _workers = value;
		}

		public void SetWorkerExpensesFunction(WorkerExpenses workerExpensesFunc)
		{
			WorkerExpensesFunction = workerExpensesFunc;
		}
		public Parking Parking
		{
			get => _parking;
			private set => _parking = value;
		}
		
		public Car ProducedCar
		{
			get => _producedCar;
			private set => _producedCar = value;
		}
		
		public OfflineStorehouse Storehouse
		{
			get => _storehouse;
			private set => _storehouse = value;
		}
		
		public PowerUpManager PowerUpManager
		{
			get => _powerUpManager;
			private set => _powerUpManager = value;
		}
		
		public List<SubassemblyData> Subassemblies
		{
			get => _subassemblies;
			set => _subassemblies = value;
		}
		
		public IEnumerable<OfflineStand> Stands
		{
			get => _stands;
			private set => _stands = value;
		}

		public ProductionConfiguration(
			List<AssemblyWorker> workers, 
			WorkerExpenses workerExpenses = null,
			Parking parking = null, 
			Car producedCar = null, 
			OfflineStorehouse storehouse = null, 
			IEnumerable<OfflineStand> stands = null,
			bool shouldProduceCars = true,
			bool shouldSellCars = true,
			PowerUpManager powerUpManager = null,
			List<SubassemblyData> subassemblies = null
		)
		{
			// Workers get no fallback; most members enumerate Workers, so pass a list, even an
			// empty one.
			Workers = workers;
			WorkerExpensesFunction = workerExpenses ?? new WorkerExpenses(DefaultWorkerExpenses);
			Parking = parking ?? new Parking(10);
			ProducedCar = producedCar ?? GetDefaultCar();
			Storehouse = storehouse ?? new OfflineStorehouse();
			Stands = stands ?? GetFullProductionLine();
			ShouldProduceCars = shouldProduceCars;
			ShouldSellCars = shouldSellCars;
			PowerUpManager = powerUpManager ?? Production_line.OfflineIncome.PowerUpManager.GetEmptyManager();
			Subassemblies = subassemblies ?? new List<SubassemblyData>();
		}

		public void SetPowerUpManager(PowerUpManager powerUpManager)
		{
			PowerUpManager = powerUpManager;
		}
		
		private static Car GetDefaultCar() => new Car(CarType.Compact, 0);

		/// The salary of every worker on each shift, paid for every full week that has passed
		private int DefaultWorkerExpenses(IDictionary<WorkerShift, TimeSpan> shiftCountMap, int secondsSinceLastTimeChecked)
		{
			var morningShiftWorkers = GetAssemblyWorkersForShift(WorkerShift.Morning);
			var afternoonShiftWorkers = GetAssemblyWorkersForShift(WorkerShift.Afternoon);
			var nightShiftWorkers = GetAssemblyWorkersForShift(WorkerShift.Night);

			int morningSalaries = morningShiftWorkers.Aggregate(0, (sum, worker) => sum + worker.GetSalary());
			int afternoonSalaries = afternoonShiftWorkers.Aggregate(0, (sum, worker) => sum + worker.GetSalary());
			int nightSalaries = nightShiftWorkers.Aggregate(0, (sum, worker) => sum + worker.GetSalary());

			// Only full weeks are charged: 1000000 seconds is 1.65 weeks, so one week; under a
			// week costs nothing. The shift map is not used.
			int weeksPassed = secondsSinceLastTimeChecked / 60 / 60 / 24 / 7;

			int expenses = 0;
			expenses += morningSalaries * weeksPassed;
			expenses += afternoonSalaries * weeksPassed;
			expenses += nightSalaries * weeksPassed;
			return expenses;
		}

		private IEnumerable<AssemblyWorker> GetAssemblyWorkersForShift(WorkerShift shift)
		{
			return Workers.Where(worker => worker.Shift == shift).ToList();
		}

		/// This function returns the info about the minimal workforce needed to produce the mixed parts
		public static List<AssemblyWorker> GenerateCheapestWorkersForAllShifts()
		{
			var workers = new List<AssemblyWorker>();
			var morningShiftWorkers = GenerateCheapestWorkersForSingleShift(WorkerShift.Morning);
			var afternoonShiftWorkers = GenerateCheapestWorkersForSingleShift(WorkerShift.Afternoon);
			var nightShiftWorkers = GenerateCheapestWorkersForSingleShift(WorkerShift.Night);
			workers.AddRange(morningShiftWorkers);
			workers.AddRange(afternoonShiftWorkers);
			workers.AddRange(nightShiftWorkers);
			return workers;
		}

		/// Returns the minimal amount of workers required to operate the factory on a given shift. The "cheap" in the name refers
		/// to the fact that no quality workers are generated. If you need to produce cars for testing, you can use other factory functions
		/// that create suitable config
		public static List<AssemblyWorker> GenerateCheapestWorkersForSingleShift(WorkerShift workerShift)
		{
			var workers = new List<AssemblyWorker>();
			
			// Five must equal OfflineIncome.WorkersPerShift, which a shift has to match exactly to
			// count as staffed.
			for (var i = 0; i < 5; i++)
			{
				workers.Add(new AssemblyWorker(workerShift, 1, 1, 1, 100, null, null, false, 1));
			}

			return workers;
		}
		
		/// A factory method that returns a config that is capable of producing at least one car
		/// of a given brand and size. Moreover, all of the stands are built
		public static ProductionConfiguration GetConfigurationCapableOfProducingCars(CarType carType, int numberOfCarsInParking = 1)
		{
			var workers = GenerateCheapestWorkersForAllShifts();
			var storehouse = new OfflineStorehouse();
			var parking = new Parking(numberOfCarsInParking);
			// Stocks resources for exactly numberOfCarsInParking cars, the same number passed to
			// Parking.
			for (int i = 0; i < numberOfCarsInParking; i++)
			{
				storehouse.AddResourcesForCar(carType);
			}
			var producedCar = new Car(carType, 0);
			return new ProductionConfiguration(
				workers: workers,
				workerExpenses: null, 
				parking: parking, 
				producedCar: producedCar, 
				storehouse: storehouse,
				stands: null,
				shouldProduceCars: true, 
				shouldSellCars: true
			);
		}
		
		/// A factory method that returns a config with no workers and an empty storehouse, everything else is left at its default
		public static ProductionConfiguration GetEmptyConfiguration(bool shouldProduceCars = false)
		{
			var workers = new List<AssemblyWorker>();
			var storehouse = new OfflineStorehouse();
			return new ProductionConfiguration(
				workers: workers,
				workerExpenses: null,
				parking: null, 
				producedCar: null, 
				storehouse: storehouse,
				stands: null,
				shouldProduceCars: shouldProduceCars,
				shouldSellCars: true
			);
		}
		
		public decimal GetWorkersPerTapSecondsImprovement(WorkerShift shift)
		{
			// Guards the average below against division by zero when the shift is empty.
			if (Workers.Count(i => i.Shift == shift) == 0) return 0;
			var workersWithChosenShift = Workers.Where(i => i.Shift == shift);
			int totalSpeedStat = workersWithChosenShift.Sum(i => i.SpeedStat);
			
			// The integer average truncates before the division by ten: speeds 12, 15 and 19 give
			// 46 / 3 = 15, so 1.5.
			int averageSpeedStat = totalSpeedStat / workersWithChosenShift.Count();
			
			decimal result = averageSpeedStat / 10.0m;
            
			return result; 
		}
		
		/// Returns all the stands of the production line, every one of them built
		public static IEnumerable<OfflineStand> GenerateAllBuiltStands()
		{
			var allStands = new List<OfflineStand>();
			// Stand Ids are 0 to 4; workers refer to them one-based in
			// OfflineIncome.GetWorkerForStand.
			for (var i = 0; i < 5; i++)
			{
				allStands.Add(new OfflineStand(i, true, TimeSpan.Zero, 0, 0,0));
			}

			return allStands;
		}

		public static IEnumerable<OfflineStand> GetFullProductionLine() => GenerateAllBuiltStands();

		public TimeSpan GetLongestUpgradeTime()
		{
			// Zero when no stand is upgrading or there are no stands.
			var longest = TimeSpan.Zero;

			foreach (var stand in Stands)
			{
				if (stand.UpgradeTimeRemaining > longest) longest = stand.UpgradeTimeRemaining;
			}

			return longest;
		}

		public bool IsAnyStandUpgrading() => Stands.Any(stand => stand.IsUpgrading());

		/// <summary>
		/// True for an empty stand list, since All holds vacuously.
		/// </summary>
		public bool AreAllStandsBuilt() => Stands.All(stand => stand.IsBuilt());

		public void SetShouldSellCars(bool shouldSellCars)
		{
			this.ShouldSellCars = shouldSellCars;
		}
		
		public void SetWorkers(List<AssemblyWorker> workers)
		{
			Workers = workers;
		}
		
		public void SetParking(Parking parking)
		{
			this.Parking = parking;
		}
		
		public void SetProducedCar(Car producedCar)
		{
			ProducedCar = producedCar;
		}
		
		public void SetStorehouse(OfflineStorehouse offlineStorehouse)
		{
			this.Storehouse = offlineStorehouse;
		}
		
		public void SetStands(IEnumerable<OfflineStand> stands)
		{
			Stands = stands;
		}
		
		public float GetTimeNeededToProduceCar(WorkerShift currentShift)
		{
			// Bonuses are summed before subtracting: two 0.1 power-ups make the factor 0.8.
			decimal fastCarProductionBonus = 1 - this.PowerUpManager.GetTotalFasterCarProductionBonus();

			// Five stands, reduced by the last subassembly's upgrade level. With 6 seconds per
			// stand, no subassemblies gives 30; upgrade level 2 gives 18.
			int baseSecondsToProduce = this.ProducedCar.SecondsToProducePerStand * (this.Subassemblies.Count == 0 ? 5 : 5 - this.Subassemblies.Last().upgradeLevel);

			var relativeImprovementFromWorkerSpeed = GetWorkersPerTapSecondsImprovement(currentShift);

			// Integer division: 20 seconds give parts of 6, dropping the remainder.
			int carPartProductionTimeInSeconds = baseSecondsToProduce / 3;

			int numberOfPartsPerCar = 3;

			// Worked example: base 30 gives parts of 10; an improvement of 1.5 gives (3 - 1.5) *
			// 10 = 15, and factor 0.8 makes 12 seconds.
			decimal carProductionTimeInSeconds = (numberOfPartsPerCar - relativeImprovementFromWorkerSpeed) * carPartProductionTimeInSeconds;
			
			return (float)(carProductionTimeInSeconds * fastCarProductionBonus);
		}

	}
}
