/*
 * Runs the car park that holds finished cars: it rebuilds the parked cars from saved data on
 * start, places new cars on the lowest free outdoor spot or underground, and pays for cars that
 * cannot be placed. It also runs the timed upgrade, which adds spots per level, and applies
 * offline results by dropping cars sold offline and adding cars built offline. The live ParkingCar
 * list and the saved data.parkingCars list are kept side by side, and most changes end with
 * SaveParking. The level, spot and upgrade properties read through data, so Start must assign it
 * before they are used.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using Assets.Scripts.Production_line;
using Assets.Scripts.Production_line.OfflineIncome;
using System.Linq;
using TMPro;
using UnityEngine.UI;

public class Parking : Singleton<Parking>
{

    public ParkingAppearance appearance;
    public GameObject carPrefab;
    public GameObject carsContainer;
    /// <summary>
    /// One of these five objects is switched on by SelectUndergroundTurns, according to the
    /// appearance level.
    /// </summary>
    public GameObject undergroundTurnsLevelSmallerThan9, undergroundTurnsLevel9, undergroundTurnsLevel10, undergroundTurnsLevelSmallerThan18, undergroundTurnsLevelBiggerThan18;

    [HideInInspector]
    public ParkingData data;
    [HideInInspector]
    public List<ParkingCar> parkingCars;
    [HideInInspector]
    public int maxParkingSpots;
    [HideInInspector]
    public List<int> maxCapacitiesOnEraChange;
    [HideInInspector]
    public long upgradingPrice;
    [HideInInspector]
    public int skipCrystalsMaxPrice;
    [HideInInspector]
    public int maxLevel = 49;
    [HideInInspector]
    public int maxNumberOfExternalParkingSpots = 34;
    [HideInInspector]
    public int spotsAddedAfterEachUpgrade = 8;
    /// <summary>
    /// Spot number passed to ParkingDriver when no outdoor spot is free. It lies outside the 1 to
    /// 34 range used by FindFreeParkingSpots.
    /// </summary>
    public static int undergroundParkingSpotNumber = 999;
    [HideInInspector]
    public PayButton payButton;
    /// <summary>
    /// Makes TryToAddOfflineTimeForUpgrading add offline seconds at most once for this component's
    /// lifetime.
    /// </summary>
    private bool offlineTimeAdded;

    /// <summary>
    /// Wraps each saved car in a CarContainer that carries its id.
    /// AddCarsThatWereBuildAndNotSoldWhenPlayerWasOffline reads a null id as a car built during the
    /// offline period.
    /// </summary>
    public List<CarContainer> GetParkingCars()
    {
        var cars = new List<CarContainer>();

        foreach (var carData in data.parkingCars)
        {
            cars.Add(new CarContainer(new global::Assets.Scripts.Production_line.OfflineIncome.Car((CarType) carData.typeId, carData.idealPoints), carData.id, false));
        }

        return cars;
    }

    /// <summary>
    /// Capacity is the default ParkingData spot count plus spotsAddedAfterEachUpgrade for each
    /// level above 1. For example, level 3 gives the default plus 2 × 8.
    /// </summary>
    private int GetCapacity(int level)
    {
        var capacity = new ParkingData().parkingSpotsNumber;

        for (var i = 1; i < level; i++)
        {
            capacity += spotsAddedAfterEachUpgrade;
        }

        return capacity;
    }

    /// <summary>
    /// The count is parkingCars.Count × percentage, rounded by Convert.ToInt32 (10 cars × 0.34
    /// gives 3). It is raised to at least 1, then capped by the number of cars CarSeller is not
    /// selling. With no cars the cap makes it 0, so the list comes back empty.
    /// </summary>
    public List<ParkingCar> GetRandomParkingCars(float percentageOfCars)
    {
        var chosenCars = new List<ParkingCar>();
        var howManyCarsShouldBeChosen = Convert.ToInt32(parkingCars.Count * percentageOfCars);

        if (howManyCarsShouldBeChosen == 0)
        {
            howManyCarsShouldBeChosen++;
        }
        howManyCarsShouldBeChosen = Math.Min(howManyCarsShouldBeChosen, parkingCars.Count(car => !Singleton<CarSeller>.Instance.IsCurrentlySellingCar(car)));

        // Picks random indexes and skips repeats and cars being sold until enough distinct cars
        // are collected.
        while (chosenCars.Count < howManyCarsShouldBeChosen)
        {
            var chosenCarIndex = UnityEngine.Random.Range(0, parkingCars.Count);
            if (!chosenCars.Contains(parkingCars[chosenCarIndex]) && !Singleton<CarSeller>.Instance.IsCurrentlySellingCar(parkingCars[chosenCarIndex]))
            {
                chosenCars.Add(parkingCars[chosenCarIndex]);
            }
        }

        return chosenCars;
    }

    /// <summary>
    /// Returns four entries: 0, then the capacity at levels 13, 31 and maxLevel. With the defaults
    /// these are the default count plus 96, 240 and 384.
    /// </summary>
    public List<int> GetListOfMaxCapacitiesOnEraChange()
    {
        List<int> capacities = new List<int>() {0};

        List<int> levelsOnEraChange = new List<int>() { 13, 31,  maxLevel };
        foreach (int level in levelsOnEraChange)
        {
            capacities.Add(GetCapacity(level));
        }

        return capacities;
    }

    /// <summary>
    /// Only cars in the Parked state can be picked. Null means no other parked car exists.
    /// </summary>
    public ParkingCar GetRandomCar(ParkingCar exceptThisCar)
    {
        var carsWithoutGivenCar = parkingCars.FindAll(x => x.state == ParkingCarState.Parked && x != exceptThisCar);

        if (carsWithoutGivenCar.Count == 0)
        {
            return null;
        }

        return carsWithoutGivenCar[UnityEngine.Random.Range(0, carsWithoutGivenCar.Count)];
    }

    /// <summary>
    /// The loop removes entries with RemoveAt and steps i back, so the next entry is not skipped.
    /// </summary>
    private void Start()
    {
        data = Singleton<Player>.Instance.parkingData;

        if (data.upgradingInProgress)
        {
            ContinueUpgrading();
        }

        SelectUndergroundTurns();

        for (var i = 0; i < data.parkingCars.Count; i++)
        {
            var car = data.parkingCars[i];

            // A car that was still entering is reset to Init and driven in again. A parked car is
            // put back on its stored spot without moving.
            if (car.WasEnteringParking())
            {
                car.state = ParkingCarState.Init;
                CreateParkingCar(car);
            }
            else if (car.WasParked())
            {
                CreateSavedParkingCar(car);
            }
            else
            {
                // Any other car was leaving when the game closed. It is paid now unless it was
                // already marked as moving away, and its entry is dropped.
                if (!car.isMovingAway)
                {
                    Singleton<PaymentAnimation>.Instance.DoNotShowNextAnimation();
                    Player.AddMoney(car.price);
                }
                data.parkingCars.RemoveAt(i);
                i--;
            }
        }

        appearance.UpdateNumberOfCarsAndParkingCapacity();
        Singleton<Player>.Instance.SaveParking(data);
        maxParkingSpots = GetCapacity(maxLevel);
        maxCapacitiesOnEraChange = GetListOfMaxCapacitiesOnEraChange();
    }

    public bool IsAtMaxLevel()
    {
        // With the default maxLevel of 49, level 48 already counts as the top level.
        return level >= maxLevel - 1;
    }

    public ParkingCar GetRandomCar()
    {
        var cars = parkingCars.FindAll(car => car.state == ParkingCarState.Parked);
        
        if (cars.Count == 0)
        {
            return null;
        }

        return cars[UnityEngine.Random.Range(0, cars.Count)];
    }
    
    /// <summary>
    /// Interpolates between MinPrice and MaxPrice by the share of stands the car got right. With
    /// min 100, max 300 and 2 of 4 stands, the price is 100 + 200 × 0.5 = 200.
    /// </summary>
    private long GetCarPrice(CarInformation carInformation, int idealPoints)
    {
        //**setting interval for selected car with use current idealPoints for this car also must match it to proprtion of perfomeance -`idealPoints´**\\

        return Convert.ToInt64(carInformation.MinPrice() + (carInformation.MaxPrice() - carInformation.MinPrice()) *
                                (idealPoints / (double)Singleton<ProductionController>.Instance.numberOfStands));
    }

    /// <summary>
    /// Only containers with a null id are rebuilt. Each becomes a SubassemblyData for the car now
    /// in production, with its ideal part count, and is placed by CreateParkingCar.
    /// </summary>
    private void AddCarsThatWereBuildAndNotSoldWhenPlayerWasOffline(List<CarContainer> cars)
    {
        cars = cars.Where(car => car.id == null).ToList();

        foreach (var car in cars)
        {
            var subassembly = new SubassemblyData();

            subassembly.carInformation = Singleton<Production>.Instance.currentlyManufacturedCar;
            subassembly.idealPoints = car.car.GetNumOfIdealParts();

            CreateParkingCar(subassembly);
        }
    }

    /// <summary>
    /// Below level 4 the usable count is capped at maxNumberOfExternalParkingSpots. From level 4
    /// on, the full parkingSpotsNumber counts.
    /// </summary>
    public int NumberOfParkingSpots()
    {
        var levelWhenExternalSpotsAreAdded = 4;

        if (level < levelWhenExternalSpotsAreAdded)
        {
            return Math.Min(maxNumberOfExternalParkingSpots, parkingSpotsNumber);
        }

        return parkingSpotsNumber;
    }

    public bool HasFreeParkingSpots()
    {
        var numberOfParkingCars = GetParkingCarsNumber();
        return numberOfParkingCars < NumberOfParkingSpots();
    }

    /// <summary>
    /// Takes the lowest-numbered free outdoor spot. If none is free, it falls back to the
    /// underground number or to spot 0.
    /// </summary>
    private Waypoint GetFirstFreeParkingSpot()
    {
        var freeSpotNumbers = FindFreeParkingSpots();
        int firstParkingSpotNumber;

        if (freeSpotNumbers.Count != 0)
        {
            //There is at least one free external parking spot

            firstParkingSpotNumber = freeSpotNumbers.Min();
        }
        else
        {
            //**Car will be parked in one of underground parking sports. 
            //That spots are not in a list of parkingSpots because creating one more list 
            //for different car positioning would be an unnecessary complication of the parking code.**\\

            var numberOfParkingCars = GetParkingCarsNumber();
            // The underground number is used while the count of cars that are not moving away,
            // minus one, is below parkingSpotsNumber. Otherwise spot 0 is used.
            firstParkingSpotNumber = numberOfParkingCars - 1 < parkingSpotsNumber ?
                undergroundParkingSpotNumber : 0;
        }

        return Singleton<ParkingDriver>.Instance.GetParkingSpotByNumber(firstParkingSpotNumber);
    }

    /// <summary>
    /// The time is taken for level + 1, the level being built. The flag is set before the coroutine
    /// starts because UpdateUpgrading loops only while it is true. The price is then deducted and
    /// the state saved.
    /// </summary>
    public void StartUpgrading()
    {
        data.upgradingTimePassed = 0;
        data.upgradingTimeInSeconds = Singleton<UpgradeTimeAndPrice>.Instance.GetParkingAndStorehouseUpgradeTime(level + 1);
        data.upgradingInProgress = true;
        StartCoroutine(UpdateUpgrading());
        appearance.OnStartUpgrading();
        Player.SubtractMoney(upgradingPrice);
        Singleton<Player>.Instance.SaveParking(data);
        Singleton<Sounds>.Instance.PlaySound(SoundName.BuildingOrUpgradingStarted);
    }

    /// <summary>
    /// These read-only views go through data, so assignments must go to data fields directly.
    /// </summary>
    [HideInInspector]
    public int parkingSpotsNumber => data.parkingSpotsNumber;
    private int numberOfCreatedCars => data.numberOfCreatedCars;
    [HideInInspector]
    public float upgradingTimeInSeconds => data.upgradingTimeInSeconds;
    [HideInInspector]
    public float upgradingTimePassed => data.upgradingTimePassed;
    [HideInInspector]
    public bool upgradingInProgress => data.upgradingInProgress;
    [HideInInspector]
    public int level => data.level;

    public float UpgradingTimeLeft()
    {
        return upgradingTimeInSeconds - upgradingTimePassed;
    }

    /// <summary>
    /// The car is built from saved subassembly values. data.numberOfCreatedCars is incremented and
    /// used as the car's id before it gets a spot, is listed in both lists and is driven in.
    /// </summary>
    public void CreateParkingCar(SubassemblyData subassemblyData)
    {
        try
        {
            CarInformation carInformation = subassemblyData.carInformation;
            int idealPoints = subassemblyData.idealPoints;

            var carGameObject = Instantiate(carPrefab, carsContainer.transform);
            var parkingCar = carGameObject.GetComponent<ParkingCar>();

            parkingCar.data.typeId = carInformation.id;
            parkingCar.data.sellingTime = carInformation.features[CarParams.Taps] * 3f;
            parkingCar.data.price = GetCarPrice(carInformation, idealPoints);
            parkingCar.data.idealPoints = idealPoints;

            data.numberOfCreatedCars++;
            parkingCar.data.id = numberOfCreatedCars;

            parkingCar.SetParkingSpot(GetFirstFreeParkingSpot());

            parkingCars.Add(parkingCar);
            data.parkingCars.Add(parkingCar.data);

            Singleton<ParkingDriver>.Instance.MoveParkingCar(parkingCar, false);
            appearance.UpdateNumberOfCarsAndParkingCapacity();

            Singleton<Tasks>.Instance.CarWasBuilt(carInformation);
            Singleton<Player>.Instance.SaveParking(data);
        }
        catch
        {
            //Exception is thrown when Subassembly (for which this method is applied) was already deleted from Production.byPart

            Singleton<PaymentAnimation>.Instance.DoNotShowNextAnimation();
            Player.AddMoney(GetCarPrice(subassemblyData.carInformation, subassemblyData.idealPoints));
        }
    }

    /// <summary>
    /// Same flow as the SubassemblyData overload, except that the spot is assigned before the id
    /// and the price comes from the subassembly itself.
    /// </summary>
    public void CreateParkingCar(Subassembly subassembly)
    {
        try
        {
            var carGameObject = Instantiate(carPrefab, carsContainer.transform);
            var parkingCar = carGameObject.GetComponent<ParkingCar>();

            parkingCar.data.typeId = subassembly.carInformation.id;
            parkingCar.data.sellingTime = subassembly.carInformation.features[CarParams.Taps] * 3f;
            parkingCar.SetParkingSpot(GetFirstFreeParkingSpot());

            data.numberOfCreatedCars++;
            parkingCar.data.id = numberOfCreatedCars;
            parkingCar.data.price = GetCarPrice(subassembly);
            parkingCar.data.idealPoints = subassembly.idealPoints;

            parkingCars.Add(parkingCar);
            data.parkingCars.Add(parkingCar.data);

            Singleton<ParkingDriver>.Instance.MoveParkingCar(parkingCar, false);
            appearance.UpdateNumberOfCarsAndParkingCapacity();

            Singleton<Tasks>.Instance.CarWasBuilt(subassembly.carInformation);
            Singleton<Player>.Instance.SaveParking(data);
        }
        catch
        {
            Singleton<PaymentAnimation>.Instance.DoNotShowNextAnimation();
            Player.AddMoney(GetCarPrice(subassembly));
        }
    }

    /// <summary>
    /// Resumes a saved upgrade on load. Unlike StartUpgrading it does not reset the elapsed time or
    /// charge again.
    /// </summary>
    private void ContinueUpgrading()
    {
        StartCoroutine(UpdateUpgrading());
        appearance.OnStartUpgrading();
    }

    private long GetCarPrice(Subassembly subassembly)
    {
        //**setting interval for selected car with use current idealPoints for this car also must match it to proprtion of perfomeance -`idealPoints´**\\

        return Convert.ToInt64(subassembly.carInformation.MinPrice() + (subassembly.carInformation.MaxPrice() - subassembly.carInformation.MinPrice()) * 
            (subassembly.idealPoints / (double)Singleton<ProductionController>.Instance.numberOfStands));
    }

    /// <summary>
    /// Drops every saved car whose id is missing from the offline result, along with its live
    /// component and game object. The i-- keeps the index right after RemoveAt.
    /// </summary>
    private void RemoveCarsThatWereSoldWhenPlayerWasOffline(List<CarContainer> cars)
    {
        for (var i = 0; i < data.parkingCars.Count; i++)
        {
            if (!cars.Any(x => x.id == data.parkingCars[i].id))
            {
                var parkingCar = parkingCars.First(x => x.data.id == data.parkingCars[i].id);
                parkingCars.Remove(parkingCar);
                Destroy(parkingCar.gameObject);
                data.parkingCars.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Each upgrade raises the level by one and adds spotsAddedAfterEachUpgrade spots. The
    /// achievement receives the new level plus one.
    /// </summary>
    public void UpgradingCompleted()
    {
        data.upgradingInProgress = false;
        data.level++;
        data.parkingSpotsNumber += spotsAddedAfterEachUpgrade;
        Singleton<Player>.Instance.SaveParking(data);
        Singleton<Achievements>.Instance.SetAmountForAchievement(level + 1, AchievementType.Parking);
        appearance.OnFinishUpgrading();
        SelectUndergroundTurns();
        Singleton<Sounds>.Instance.PlaySound(SoundName.BuildingOrUpgradingFinished);
    }

    /// <summary>
    /// Used on load for cars that were entering. Their data is already in data.parkingCars, so only
    /// the live list is extended and the id counter is not touched.
    /// </summary>
    public void CreateParkingCar(ParkingCarData savedParkingCar)
    {
        try
        {
            var carGameObject = Instantiate(carPrefab, carsContainer.transform);
            var parkingCar = carGameObject.GetComponent<ParkingCar>();

            parkingCar.data = savedParkingCar;
            parkingCar.SetParkingSpot(GetFirstFreeParkingSpot());

            parkingCars.Add(parkingCar);

            Singleton<ParkingDriver>.Instance.MoveParkingCar(parkingCar, false);
        }
        catch
        {
            //Exception is thrown when ParkingCar has state Moving but 
            //initial position on Entrance which is already taken

            Singleton<PaymentAnimation>.Instance.DoNotShowNextAnimation();
            Player.AddMoney(savedParkingCar.price);
            savedParkingCar.isMovingAway = true; // paid: it leaves as sold and is dropped unpaid on the next load
        }
    }

    /// <summary>
    /// The optional delay postpones the check. Offline seconds are added only while an upgrade runs
    /// and only the first time.
    /// </summary>
    public IEnumerator TryToAddOfflineTimeForUpgrading(float delay, int offlineSeconds)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        if (upgradingInProgress && !offlineTimeAdded)
        {
            data.upgradingTimePassed += offlineSeconds;
            offlineTimeAdded = true;
        }
    }

    /// <summary>
    /// Finds the spot whose id matches the saved one. If none matches, the car keeps its prefab
    /// position and has no parkingSpot.
    /// </summary>
    private void SetCarPosition(ParkingCar car)
    {
        foreach (var parkingSpot in Singleton<ParkingDriver>.Instance.parkingSpots)
        {
            if (parkingSpot.id == car.data.parkingSpotId)
            {
                car.parkingSpot = parkingSpot;
                car.transform.position = parkingSpot.transform.position;
                break;
            }
        }
    }

    /// <summary>
    /// Ranges: below 9, exactly 9, exactly 10, 11 to 17, and 18 or more. Each branch turns off the
    /// variants for lower levels and turns on its own; the first branch only turns one on.
    /// </summary>
    private void SelectUndergroundTurns()
    {
        if (appearance.appearanceLevel < 9)
        {
            undergroundTurnsLevelSmallerThan9.SetActive(true);
        }
        else if (appearance.appearanceLevel == 9)
        {
            undergroundTurnsLevelSmallerThan9.SetActive(false);
            undergroundTurnsLevel9.SetActive(true);
        }
        else if (appearance.appearanceLevel == 10)
        {
            undergroundTurnsLevelSmallerThan9.SetActive(false);
            undergroundTurnsLevel9.SetActive(false);
            undergroundTurnsLevel10.SetActive(true);
        }
        else if(appearance.appearanceLevel < 18)
        {
            undergroundTurnsLevelSmallerThan9.SetActive(false);
            undergroundTurnsLevel9.SetActive(false);
            undergroundTurnsLevel10.SetActive(false);
            undergroundTurnsLevelSmallerThan18.SetActive(true);
        }
        else
        {
            undergroundTurnsLevelSmallerThan9.SetActive(false);
            undergroundTurnsLevel9.SetActive(false);
            undergroundTurnsLevel10.SetActive(false);
            undergroundTurnsLevelSmallerThan18.SetActive(false);
            undergroundTurnsLevelBiggerThan18.SetActive(true);
        }

    }

    /// <summary>
    /// Cars driving out do not count, so their spots already count as free.
    /// </summary>
    private int GetParkingCarsNumber()
    {
        return parkingCars.Count - parkingCars.FindAll(car => car.isMovingAway == true).Count;
    }

    /// <summary>
    /// Starts with outdoor numbers 1 to min(spots, 34) and removes those held by cars that stay.
    /// For example, 10 spots with cars on 1 and 3 leave {2, 4..10}.
    /// </summary>
    private HashSet<int> FindFreeParkingSpots()
    {
        var maxFreeSpotNumber = Math.Min(parkingSpotsNumber, maxNumberOfExternalParkingSpots);
        var freeParkingSpotNumbers = new HashSet<int>(Enumerable.Range(1, maxFreeSpotNumber)); //Numbers of exterior parking spots

        for (int i = 0; i < parkingCars.Count; i++)
        {
            if (!parkingCars[i].isMovingAway && parkingCars[i].parkingSpot != null)
            {
                freeParkingSpotNumbers.Remove(parkingCars[i].GetParkingSpotNumber());
            }
        }
        return freeParkingSpotNumbers;
    }

    /// <summary>
    /// After both lists are updated and saved, the dependent systems are told in turn, so the next
    /// sale can start and the labels, merchant and bankruptcy checks see the smaller car count.
    /// </summary>
    internal void RemoveCar(ParkingCar car)
    {
        parkingCars.Remove(car);
        data.parkingCars.Remove(car.data);
        Singleton<Player>.Instance.SaveParking(data);
        Destroy(car.gameObject);
        Singleton<CarSeller>.Instance.StartSellingNextCar();
        appearance.UpdateNumberOfCarsAndParkingCapacity();
        appearance.UpdateParkingIsFullLabel();
        Singleton<Merchant>.Instance.OnCarWasRemoved();
        Singleton<Bankruptcy>.Instance.OnMoneyAmountChanged();
    }

    /// <summary>
    /// Each tick adds upgradeAndBuildFrequency seconds and checks for completion before waiting.
    /// UpgradingCompleted clears the flag, which ends the loop. With a frequency of 1 and 5 seconds
    /// total, the fifth tick completes the upgrade.
    /// </summary>
    private IEnumerator UpdateUpgrading()
    {
        while (upgradingInProgress)
        {
            data.upgradingTimePassed += Singleton<ProductionController>.Instance.upgradeAndBuildFrequency;

            if (upgradingTimePassed >= upgradingTimeInSeconds)
            {
                UpgradingCompleted();
            }

            yield return new WaitForSeconds(Singleton<ProductionController>.Instance.upgradeAndBuildFrequency);

            Singleton<Player>.Instance.SaveParking(data);
        }
    }

    public void OnStart()
    {
        appearance.UpdateParkingIsFullLabel();
        appearance.UpdateNumberOfCarsAndParkingCapacity();
    }

    private void ShowPrice(GameObject item, long price)
    {
        item.transform.Find("Canvas/Text").GetComponent<TextMeshProUGUI>().text = DisplayedAmount.GetDisplayedAmount(price);
    }

    /// <summary>
    /// Sums each car's minimum type price from Production, not the price stored on the car.
    /// </summary>
    public long GetPriceOfCars(List<ParkingCar> cars)
    {
        long price = 0;

        foreach (var car in cars)
        {
            price += Singleton<Production>.Instance.GetCarMinPrice(car.typeId);
        }

        return price;
    }

    /// <summary>
    /// Restores a parked car on its saved spot and drawing order without driving it. It also
    /// advances numberOfCreatedCars.
    /// </summary>
    private void CreateSavedParkingCar(ParkingCarData savedParkingCar)
    {
        var carGameObject = Instantiate(carPrefab, carsContainer.transform);
        var parkingCar = carGameObject.GetComponent<ParkingCar>();

        parkingCar.data = savedParkingCar;
        parkingCar.graphics.sortingOrder = savedParkingCar.sortingOrder;
        SetCarPosition(parkingCar);
        parkingCar.UpdateSprite();
        data.numberOfCreatedCars++;
        parkingCars.Add(parkingCar);
    }

    /// <summary>
    /// Setting the elapsed time to the total lets the running coroutine complete the upgrade on its
    /// next tick. The crystal charge sits outside the check.
    /// </summary>
    public void SkipUpgradeTime()
    {
        if (upgradingInProgress)
        {
            data.upgradingTimePassed = upgradingTimeInSeconds;
            appearance.UpdateUpgradingTimeLeft();
        }
        Player.SubtractCrystals(payButton.price);
    }

    /// <summary>
    /// Adds 45% of the total time, capped at the total. For example, with 70 of 100 seconds passed,
    /// 115 is clamped to 100.
    /// </summary>
    public void ReduceUpgradeTime()
    {
        if (upgradingInProgress)
        {
            var reductionPart = 0.45f;
            data.upgradingTimePassed += reductionPart * upgradingTimeInSeconds;

            if (data.upgradingTimePassed > upgradingTimeInSeconds)
            {
                data.upgradingTimePassed = upgradingTimeInSeconds;
            }

            appearance.UpdateUpgradingTimeLeft();
            Singleton<Player>.Instance.SaveParking(data);
        }
    }

    /// <summary>
    /// Cars on higher spot numbers come first.
    /// </summary>
    private List<ParkingCar> FindCarsToMoveAway()
    {
        return parkingCars.FindAll(car => car.state == ParkingCarState.WaitingToLeave)
            .OrderByDescending(car => car.GetParkingSpotNumber())
            .ToList();
    }

    /// <summary>
    /// First pass: every leaving car is marked as moving away. Cars not sold to the merchant get
    /// the seller's price, are paid and show that price.
    /// </summary>
    internal void MoveSoldCarsAway()
    {
        var carsToMoveAway = FindCarsToMoveAway();

        if (carsToMoveAway.Count == 0)
        {
            return;
        }

        foreach (var car in carsToMoveAway)
        {
            car.data.isMovingAway = true;

            if (!car.soldToMerchant)
            {
                Singleton<PaymentAnimation>.Instance.DoNotShowNextAnimation();
                car.data.price = Singleton<CarSeller>.Instance.GetCarOrSubassemblyPrice(car.price);
                Player.AddMoney(car.price);
                ShowPrice(car.gameObject, car.price);
                StartCoroutine(Singleton<TopBarPaymentAnimation>.Instance.Show(car.gameObject, AnimationSprite.Money, false, false));
            }
        }

        // Second pass: while the offline income panel is shown, cars are removed at once instead
        // of driven out. RemoveAt with i-- only changes this local list.
        for (var i = 0; i < carsToMoveAway.Count; i++)
        {
            var car = carsToMoveAway[i];

            if (Singleton<PanelManager>.Instance.IsPanelVisible(Panel.OfflineIncome))
            {
                RemoveCar(car);
                carsToMoveAway.RemoveAt(i);
                i--;
            }
            else
            {
                Singleton<ParkingDriver>.Instance.MoveParkingCar(car, true);
            }
        }
        appearance.UpdateParkingIsFullLabel();
    }

    /// <summary>
    /// Sold cars are removed before offline-built cars are added, so the spots they free can be
    /// given to the new cars.
    /// </summary>
    public void OnOfflineIncomeWasCalculated(Production_line.OfflineIncome.Parking parking)
    {
        var carsFromProduction = parking.GetParkedCars();

        RemoveCarsThatWereSoldWhenPlayerWasOffline(carsFromProduction);
        AddCarsThatWereBuildAndNotSoldWhenPlayerWasOffline(carsFromProduction);

        Singleton<Player>.Instance.SaveParking(data);
    }
}
