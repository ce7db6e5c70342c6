/*
 * Computes and applies what the production line earned while the game was closed or paused. On
 * Start it hides a set of objects. One frame later it takes the offline seconds either from a
 * pause measured in this session or from the save; short absences only reveal the objects again,
 * while longer ones show the income panel, wait 2.5 seconds and then hand a snapshot of workers,
 * parking, storehouse, stands, power-ups and subassemblies to the offline income calculator.
 * OnOfflineIncomeWasCalculated pushes a result back into the panel, stands, storehouse, parking,
 * subassemblies and player, at most once per manager instance. Resuming after more than 30 seconds
 * reloads the Game scene, and a static field carries the measured pause into the new instance.
 */
using Assets.Scripts.Production_line.OfflineIncome;
using Fabric.Crashlytics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Manager odpowiedzialny za wywolywanie klasy wyliczajacej Offline Income oraz wykorzystywania wynikow z niej
public class OfflineIncomeManager : Singleton<OfflineIncomeManager>
{
    /// <summary>
    /// Lista gameobjectów ukrywanych w trakcie liczenia offline incomu
    /// </summary>
    public List<GameObject> hiddenGameObjects;

    /// <summary>
    /// isSpeedUpOn treats any value other than 1 as an active speed-up; being static, it is shared
    /// by all instances and outlives scene reloads.
    /// </summary>
    public static int timeScale = 1;
    
    // Stałe używane w metodach
    private const float _TimeInSecondsToSimulateOnStand = 3.3614018f;
    private const int _TimeInMinutesTreshholdToCalculateOfflineIncome = 1;
    private const int _WhenToFireTheOfflineIncomePanel = 1000;
    /// <summary>
    /// The number of offline seconds that the 2.5 second speed-up stands for; shorter times are
    /// scaled down in proportion, so 600 offline seconds become about 600 / 743.7 * 2.5 ≈ 2.02 real
    /// seconds.
    /// </summary>
    private const float _OfflineSecondsPlayedInSpeedUp = 743.7f;
    private const float _SpeedUpDurationInSeconds = 2.5F;
    /// <summary>
    /// Absences of this many seconds or fewer neither show the income panel nor reload the scene on
    /// resume.
    /// </summary>
    private const int _IntervalBetweenPauseWhenAppWasCloseAndOfflineIncome = 30;

    private ulong earnedMoney;
    private int cachedTimeToCheckOfflineIncome;
    private int cachedBonusToEarningsTime = 0;
    private int cachedOfflineTime = 0;
    /// <summary>
    /// Half the summed price of the subassemblies, recorded when the snapshot is built and later
    /// deducted from the income only when every stand still had resources.
    /// </summary>
    private long cachedSummarySubassembliesCost;
    /// <summary>
    /// Initialised at construction, so a resume with no earlier pause measures from the moment the
    /// manager was created.
    /// </summary>
    private DateTime timeWhenAppIsPausedOrQuitted = DateTime.UtcNow;
    private Production_line.OfflineIncome.ProductionConfiguration configuration;
    /// <summary>
    /// Makes OnOfflineIncomeWasCalculated apply its effects only on the first call for this
    /// instance.
    /// </summary>
    private bool wasCalculated = false;
    /// <summary>
    /// Static so the pause length measured before a scene reload is still readable by the manager
    /// of the reloaded scene.
    /// </summary>
    private static int cachedTimeBetweenPauseAndResumeStatic = 0;
    private static Production_line.OfflineIncome.ProductionConfiguration.WorkerExpenses workersExpenses;

    private void Start()
    {
        // The objects stay hidden until the offline flow finishes, either right away for short
        // absences or after the 2.5 second wait.
        foreach (GameObject go in this.hiddenGameObjects)
        {
            Singleton<ShowHideGameObject>.Instance.HideGameObject(go);
        }

        this.StartCoroutine(this.StartInNextFrame());
    }

    public bool isSpeedUpOn()
    {
        return timeScale != 1;
    }

    /// <summary>
    /// Applies a calculated result: it deducts the cached subassembly cost, shows the total on the
    /// panel, passes the offline seconds on to building and upgrade timers, power-ups, player and
    /// training, and syncs parking, storehouse and subassemblies with the computed configuration.
    /// </summary>
    public void OnOfflineIncomeWasCalculated(ulong income, ulong workerWages)
    {
        if (this.wasCalculated)
            return;

        this.wasCalculated = true;
        bool someStandsLackResources = false;

        try
        {
            // True when any stand has no resources in the calculated storehouse at slot number -
            // 1. A null configuration makes the lambda throw, which is logged below, or leaves All
            // with nothing to test; either way the flag stays false and the subassembly pruning is
            // skipped.
            someStandsLackResources = !Singleton<ProductionController>.Instance.stands.All(stand => this.configuration.Storehouse.GetResourceCount(stand.number - 1) > 0);

            // The income check keeps the unsigned subtraction from wrapping; for example, an
            // income of 500 against a cost of 800 is left at 500.
            if (!someStandsLackResources && income >= Convert.ToUInt64(this.cachedSummarySubassembliesCost))
                income -= Convert.ToUInt64(this.cachedSummarySubassembliesCost);

        }
        catch (Exception e)
        { 
            Crashlytics.RecordCustomException(e.Message, string.Empty, e.StackTrace);
        }

        // earnedMoney is added on top of the calculated income, so the panel shows both amounts as
        // one total.
        Singleton<OfflineIncomePanel>.Instance.SetIncomeAndWorkerWages(income + this.earnedMoney, workerWages);
        // cachedOfflineTime is added here, so every consumer below receives the same combined
        // number of seconds.
        this.cachedTimeToCheckOfflineIncome += this.cachedOfflineTime;

        foreach (Stand stand in Singleton<ProductionController>.Instance.stands)
        {
            // A zero delay with the full offline seconds lets each stand finish whatever part of
            // its building or upgrade those seconds cover.
            this.StartCoroutine(stand.TryToAddOfflineTimeForBuilding(0f, this.cachedTimeToCheckOfflineIncome));
            this.StartCoroutine(stand.TryToAddOfflineTimeForUpgrading(0f, this.cachedTimeToCheckOfflineIncome));
        }

        this.StartCoroutine(Singleton<Storehouse>.Instance.TryToAddOfflineTimeForUpgrading(0f, this.cachedTimeToCheckOfflineIncome));
        this.StartCoroutine(Singleton<Parking>.Instance.TryToAddOfflineTimeForUpgrading(0f, this.cachedTimeToCheckOfflineIncome));

        if (this.configuration != null)
            this.UpdateNumberOfUnitsProduced(); 

        // Subassemblies that the calculation no longer holds were used up offline, so they are
        // removed from the live data.
        if (someStandsLackResources)
        {
            for (int i = 0; i < Singleton<Subassemblies>.Instance.data.subassemblies.Count; i++)
            {
                try
                {
                    SubassemblyData subassemblyData = Singleton<Subassemblies>.Instance.data.subassemblies[i];

                    if (!this.configuration.Subassemblies.Contains(subassemblyData))
                    {
                        Singleton<Subassemblies>.Instance.RemoveSubassembly(subassemblyData.id);
                        Singleton<Subassemblies>.Instance.data.subassemblies.RemoveAt(i);
                        // Stepping back after RemoveAt keeps the next element from being skipped:
                        // with A, B, C and B removed at index 1, the loop next reads index 1,
                        // which is now C.
                        i -= 1;
                    }
                }
                catch (Exception e)
                {
                    Crashlytics.RecordCustomException(e.Message, string.Empty, e.StackTrace);
                }
            }

            // An empty configured list clears whatever the loop above left behind.
            if (this.configuration.Subassemblies.Count == 0)
            {
                Singleton<Subassemblies>.Instance.data.subassemblies.Clear();
            }

            // The pruned list is saved before the stands refresh their state from it.
            Singleton<Subassemblies>.Instance.Save();

            foreach (Stand stand in Singleton<ProductionController>.Instance.stands)
            {
                this.StartCoroutine(stand.UpdateState(0f));
            }
        }

        Singleton<PowerupBonuses>.Instance.AddOfflineTime(this.cachedTimeToCheckOfflineIncome);

        if (this.configuration != null)
            Singleton<Parking>.Instance.OnOfflineIncomeWasCalculated(this.configuration.Parking);
        Singleton<Parking>.Instance.appearance.UpdateNumberOfCarsAndParkingCapacity();
        Singleton<Parking>.Instance.appearance.UpdateParkingIsFullLabel();

        Singleton<CarSeller>.Instance.OnOfflineIncomeWasCalculated();

        if (this.configuration != null)
            Singleton<Storehouse>.Instance.OnOfflineIncomeWasCalculated(this.configuration.Storehouse);

        Singleton<Player>.Instance.AddOflineTime(this.cachedTimeToCheckOfflineIncome);
        this.StartCoroutine(Singleton<HumanResources>.Instance.AddAvailableTrainingToWorkers(0f));
    }

    /// <summary>
    /// Gives buildings and upgrades that would end within a short absence a delayed completion, so
    /// they finish during the speed-up animation at their scaled moment instead of all at once.
    /// </summary>
    private void AddOfflineTimeInSpeedUpForBuildings()
    {
        // At or above 743.7 offline seconds nothing is scheduled here.
        if (this.cachedTimeToCheckOfflineIncome >= _OfflineSecondsPlayedInSpeedUp)
            return;

        foreach (Stand stand in Singleton<ProductionController>.Instance.stands)
        {
            float buildingTimeLeft = stand.BuildingTimeLeft();

            if (buildingTimeLeft < this.cachedTimeToCheckOfflineIncome)
            {
                int buildTime = Convert.ToInt32(buildingTimeLeft);
                // With 600 offline seconds and 300 seconds of building left, completion comes
                // after 300 / 743.7 * 2.5 ≈ 1.01 seconds and passes 301 seconds, one more than the
                // truncated remainder.
                StartCoroutine(stand.TryToAddOfflineTimeForBuilding(buildingTimeLeft / _OfflineSecondsPlayedInSpeedUp * _SpeedUpDurationInSeconds, (buildTime + 1)));
            }

            float upgradingTimeLeft = stand.UpgradingTimeLeft();

            if (upgradingTimeLeft < this.cachedTimeToCheckOfflineIncome)
            {
                int upgradeTime = Convert.ToInt32(upgradingTimeLeft);
                StartCoroutine(stand.TryToAddOfflineTimeForUpgrading(upgradingTimeLeft / _OfflineSecondsPlayedInSpeedUp * _SpeedUpDurationInSeconds, (upgradeTime + 1)));
            }
        }
        
        // The storehouse and parking follow the same scaled-delay rule as each stand's upgrade.
        float storehouseUpgradingTIme = Singleton<Storehouse>.Instance.UpgradingTimeLeft();

        if (storehouseUpgradingTIme < this.cachedTimeToCheckOfflineIncome)
        {
            int upgradeTime = Convert.ToInt32(storehouseUpgradingTIme);

            StartCoroutine(Singleton<Storehouse>.Instance.TryToAddOfflineTimeForUpgrading(storehouseUpgradingTIme / _OfflineSecondsPlayedInSpeedUp * _SpeedUpDurationInSeconds, (upgradeTime + 1)));
        }

        float parkingUpgradingTime = Singleton<Parking>.Instance.UpgradingTimeLeft();

        if (parkingUpgradingTime < this.cachedTimeToCheckOfflineIncome)
        {
            int upgradeTime = Convert.ToInt32(parkingUpgradingTime);
            StartCoroutine(Singleton<Parking>.Instance.TryToAddOfflineTimeForUpgrading(parkingUpgradingTime / _OfflineSecondsPlayedInSpeedUp * _SpeedUpDurationInSeconds, (upgradeTime + 1)));
        }
    }

    /// <summary>
    /// Runs while the panel counts up: after the 2.5 second speed-up length it reveals the hidden
    /// objects and builds the snapshot, with no speed-up earnings.
    /// </summary>
    private IEnumerator CalculateOfflineIncome()
    {
        yield return new WaitForSeconds(_SpeedUpDurationInSeconds);

        foreach (GameObject go in this.hiddenGameObjects)
        {
            Singleton<ShowHideGameObject>.Instance.ShowGameObject(go);
        }

        this.CalculateRestOfOfflineIncome(0);
    }

    /// <summary>
    /// Takes the worker off the stand for a time scaled from the training seconds left, at least
    /// 2.5 seconds, and then puts the worker back and restarts work.
    /// </summary>
    private IEnumerator SimulateWorkerTraining(double endTraining, Stand stand)
    {
        Worker worker = stand.worker;
        stand.NoWorker();

        // The divisor is 1000 / 3.3614018 ≈ 297.5, so 1000 training seconds give a wait of about
        // 3.36 seconds and 500 seconds give 1.68, which is raised to 2.5.
        yield return new WaitForSeconds(Mathf.Max((float)endTraining / (_WhenToFireTheOfflineIncomePanel / _TimeInSecondsToSimulateOnStand), _SpeedUpDurationInSeconds));

        stand.worker = worker;
        stand.TryToStartWorkOfWorker();
    }

    private IEnumerator StartInNextFrame()
    {
        // Deferred by one frame, so it runs after the Start of the objects present when the scene
        // loads.
        yield return null;

        // A pause measured in this session takes priority over the saved offline time; a negative
        // saved value is clamped to 0.
        this.cachedTimeToCheckOfflineIncome = OfflineIncomeManager.cachedTimeBetweenPauseAndResumeStatic > 0 ? OfflineIncomeManager.cachedTimeBetweenPauseAndResumeStatic : Math.Max(0, Singleton<SaveGame>.Instance.GetOfflineTime());
        this.cachedBonusToEarningsTime = Math.Max(0, Singleton<SaveGame>.Instance.GetBonusToEarningsTime());
        // Reset so that a later reload without a new long pause falls back to the saved time.
        OfflineIncomeManager.cachedTimeBetweenPauseAndResumeStatic = 0;

        // Runs before the threshold check, so timers are scheduled even for absences of 30 seconds
        // or less.
        this.AddOfflineTimeInSpeedUpForBuildings();

        // For example, 25 offline seconds only reveal the hidden objects, while 120 seconds show
        // the panel, play the counting sound and start the calculation.
        if (this.cachedTimeToCheckOfflineIncome > _IntervalBetweenPauseWhenAppWasCloseAndOfflineIncome)
        {
            Singleton<Sounds>.Instance.PlaySound(SoundName.OfflineIncomeCounting);
            Singleton<OfflineIncomePanel>.Instance.ShowPanel(this.cachedTimeToCheckOfflineIncome);
            StartCoroutine(this.CalculateOfflineIncome());
        }
        else
        {
            foreach (GameObject go in this.hiddenGameObjects)
            {
                Singleton<ShowHideGameObject>.Instance.ShowGameObject(go);
            }
        }
    }

    private IEnumerator LoadGameSceneInNextFrame()
    {
        yield return null;
        SceneManager.LoadScene("Game");
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            this.timeWhenAppIsPausedOrQuitted = DateTime.UtcNow;
        }
        else
        {
            // For example, a resume 120 seconds after the pause stores 120, which passes the 30
            // second threshold.
            cachedTimeBetweenPauseAndResumeStatic = Convert.ToInt32((DateTime.UtcNow - this.timeWhenAppIsPausedOrQuitted).TotalSeconds);

            // A resume right after an ad is not treated as an absence, even when it lasted longer
            // than 30 seconds.
            if (cachedTimeBetweenPauseAndResumeStatic > _IntervalBetweenPauseWhenAppWasCloseAndOfflineIncome && !Singleton<Ads>.Instance.WasAdJustShown())
            {
                Singleton<Loading>.Instance.ShowSceneLoadingPanel();
                StartCoroutine(LoadGameSceneInNextFrame());
            }
            else
            {
                // Cleared so that StartInNextFrame does not reuse a short or ad-related pause.
                cachedTimeBetweenPauseAndResumeStatic = 0;
            }
        }
    }

    private IEnumerator SpeedUp()
    {
        ulong moneyBeforeSpeedUp = Singleton<Player>.Instance.earnedMoney;
        float timeToAdd = _SpeedUpDurationInSeconds;

        if (this.cachedTimeToCheckOfflineIncome < _OfflineSecondsPlayedInSpeedUp)
        {
            timeToAdd = _SpeedUpDurationInSeconds * (this.cachedTimeToCheckOfflineIncome / _OfflineSecondsPlayedInSpeedUp);
            this.cachedOfflineTime = this.cachedTimeToCheckOfflineIncome;
            this.cachedTimeToCheckOfflineIncome = 0;
        }
        else
        {
            this.cachedOfflineTime = (Convert.ToInt32(_OfflineSecondsPlayedInSpeedUp));
        }

        foreach (Stand stand in Singleton<ProductionController>.Instance.stands)
        {
            if (stand.worker != null)
            {
                double trainingToCompleteTimes = this.TrainingTimeLeft(stand.worker, this.cachedTimeToCheckOfflineIncome);
                if (trainingToCompleteTimes > 0)
                    this.StartCoroutine(this.SimulateWorkerTraining(trainingToCompleteTimes, stand));
            }
        }

        EventManager.TriggerEvent("speedUpOnChanged");
        yield return new WaitForSeconds(timeToAdd);
        OfflineIncomeManager.timeScale = 1;
        this.earnedMoney = Singleton<Player>.Instance.earnedMoney - moneyBeforeSpeedUp;
        Player.SubtractMoney(this.earnedMoney);

        foreach (GameObject go in this.hiddenGameObjects)
        {
            Singleton<ShowHideGameObject>.Instance.ShowGameObject(go);
        }

        EventManager.TriggerEvent("speedUpOnChanged");
        this.CalculateRestOfOfflineIncome(this.earnedMoney);
    }

    /// <summary>
    /// Copies live game state into offline model objects, caches half the subassembly cost and asks
    /// the calculator to compute income for the cached offline seconds; any exception is logged and
    /// replaced by a zero result.
    /// </summary>
    private void CalculateRestOfOfflineIncome(ulong earnedMoneyDuringSpeedUp)
    {
        try
        {
            List<AssemblyWorker> workers = Singleton<HumanResources>.Instance.GetWorkers();
            // The delegate is built once, is static, and returns 0 for any shift and multiplier.
            if (workersExpenses == null)
            {
                workersExpenses = new Production_line.OfflineIncome.ProductionConfiguration.WorkerExpenses(
                    (shift, multiplier) =>
                    {
                        return 0;
                    });
            }

            // Wyliczenie kosztów produkcji
            Production_line.OfflineIncome.Parking parking = new Production_line.OfflineIncome.Parking(Singleton<Parking>.Instance.parkingSpotsNumber);

            // Ustawienie samochodów w parkingu
            foreach (CarContainer parkingSpot in Singleton<Parking>.Instance.GetParkingCars())
            {
                // Parking stops at the first car that ParkCar rejects with an exception; later
                // cars are not tried.
                try
                {
                    parking.ParkCar(parkingSpot);
                }
                catch
                {
                    break;
                }
            }

            // Ustawienie surowców w magazynie
            Production_line.OfflineIncome.OfflineStorehouse offlineStorehouse = new Production_line.OfflineIncome.OfflineStorehouse();
            Dictionary<int, RawMaterial> resourceDictionary = Singleton<Storehouse>.Instance.rawMaterials;
            // Exactly keys 0 to 4 are read; a missing key throws, and the outer catch turns that
            // into a zero result.
            offlineStorehouse.AddResources(resourceDictionary[0].quantity, resourceDictionary[1].quantity, resourceDictionary[2].quantity, resourceDictionary[3].quantity, resourceDictionary[4].quantity);

            // Dodawanie offline stanowisk i zaczętych ulepszeń
            List<Production_line.OfflineIncome.OfflineStand> standOfflineList = new List<Production_line.OfflineIncome.OfflineStand>();

            foreach (Stand stand in Singleton<ProductionController>.Instance.stands)
            {
                float timeToUpgrade = Mathf.Max(0, stand.upgradingTimeInSeconds - (float)stand.upgradingTimePassed);
                // Id is number - 1, remaining upgrade time cannot go below zero, and accuracy
                // becomes a fraction, so 85 becomes 0.85.
                standOfflineList.Add(new Production_line.OfflineIncome.OfflineStand(stand.number - 1, stand.WasBuilt(), TimeSpan.FromSeconds(timeToUpgrade), (decimal)(stand.accuracy / 100f), stand.durabilityMax, stand.unitsProduced));
            }

            // Ustawienie power-upów
            List<Production_line.OfflineIncome.IPowerUp> powerUps = Singleton<PowerupsController>.Instance.GetPowerUps();

            int upgradeCount = Singleton<Bonuses>.Instance.GetAddedWorkStationQuality();

            if (upgradeCount > 0)
            {
                // A bonus of 10 becomes a 0.1 quality power-up, added only when the bonus is
                // positive.
                powerUps.Add(new Production_line.OfflineIncome.StandQualityPowerUp((decimal)(upgradeCount / 100f), 0));
            }

            Production_line.OfflineIncome.PowerUpManager powerUpManager = new Production_line.OfflineIncome.PowerUpManager(powerUps);

            //Subassemblies
            this.cachedSummarySubassembliesCost = 0;
            List<SubassemblyData> subassemblies = new List<SubassemblyData>();

            foreach (SubassemblyData subassemblyData in Singleton<Subassemblies>.Instance.data.subassemblies)
            {
                subassemblies.Add(subassemblyData);
                // Each price is halved before summing, and the half is integer division if
                // GetPrice returns an integer type.
                this.cachedSummarySubassembliesCost += subassemblyData.GetPrice() / 2;
            }

            // Only the copy is reversed; the live subassembly list keeps its order.
            subassemblies.Reverse();
            Assets.Scripts.Production_line.OfflineIncome.Car car = new Assets.Scripts.Production_line.OfflineIncome.Car(Singleton<Production>.Instance.currentlyManufacturedCar.carType, 0);

            this.configuration = new Production_line.OfflineIncome.ProductionConfiguration(workers, workersExpenses, parking, car, offlineStorehouse, standOfflineList, true, true, powerUpManager, subassemblies);

            Singleton<Production_line.OfflineIncome.OfflineIncome>.Instance.SetConfiguration(this.configuration, this.cachedTimeToCheckOfflineIncome, null, this.cachedBonusToEarningsTime);

            // Convert.ToInt32 rounds 743.7 to 744 seconds.
            Singleton<Production_line.OfflineIncome.OfflineIncome>.Instance.speedUpTimeInSeconds = Convert.ToInt32(OfflineIncomeManager._OfflineSecondsPlayedInSpeedUp);
            Singleton<Production_line.OfflineIncome.OfflineIncome>.Instance.multiplySeconds = false;
            Singleton<Production_line.OfflineIncome.OfflineIncome>.Instance.takeIntoConsiderationNumberOfUnitsProduced = true;
            Singleton<Production_line.OfflineIncome.OfflineIncome>.Instance.CalculateIncomeForOfflineTime(false);
        }
        catch (Exception e)
        {
            Crashlytics.RecordCustomException(e.Message, string.Empty, e.StackTrace);
            // A zero result still runs the whole apply path, so the offline seconds reach timers,
            // the player and power-ups, and the panel shows earnedMoney only.
            this.OnOfflineIncomeWasCalculated(0, 0);
        }
    }

    /// <summary>
    /// Writes the computed units-produced counts back to the saved stand data, sends maintenance to
    /// stands that will soon need it, saves, and refreshes the repair buttons.
    /// </summary>
    private void UpdateNumberOfUnitsProduced()
    {
        foreach (Production_line.OfflineIncome.OfflineStand standData in this.configuration.Stands)
        {
            // The data dictionary is keyed by stand number (Id + 1), while the stands list is
            // indexed by Id.
            if (Singleton<ProductionController>.Instance.data.stands.ContainsKey(standData.Id + 1))
            {
                Singleton<ProductionController>.Instance.data.stands[standData.Id + 1].unitsProduced = standData.GetUnitsProduced();
                if (Singleton<ProductionController>.Instance.stands[standData.Id].StandWillSoonRequireMaintenance())
                {
                    Singleton<MaintenancePerson>.Instance.TryToMoveToStand(Singleton<ProductionController>.Instance.stands[standData.Id]);
                }
            }
        }
        Singleton<Player>.Instance.SaveProductionController(Singleton<ProductionController>.Instance.data);

        foreach (Stand stand in Singleton<ProductionController>.Instance.stands)
        {
            stand.appearance.SetRepairButtonActive();
        }
    }

    /// <summary>
    /// Returns the seconds of training that were still left when the absence began; for example,
    /// 300 offline seconds and a training end 100 seconds from now give 400.
    /// </summary>
    private double TrainingTimeLeft(Worker worker, int offlineTimeInSeconds)
    {
        DateTime nowTimeMinusSavedOfflineTime = DateTime.UtcNow - new TimeSpan(0, 0, offlineTimeInSeconds);
        return (worker.trainingInformation.endDate - nowTimeMinusSavedOfflineTime).TotalSeconds;
    }
}
