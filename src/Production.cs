/*
 * Builds the car catalogue from the car table at start, one entry per table row, and restores each
 * car's saved upgrade levels into the new entries. Car ids equal list positions, so the per-id
 * tables for prestige, development time and price line up with `cars` by index. Development runs
 * as timed coroutines keyed by car id. Each end time is stored in `endOfDevelopment`, so work cut
 * short by a restart resumes with the remaining time. Finishing moves the id into `developedCars`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Production_line.OfflineIncome;
using UnityEngine;

public class Production : Singleton<Production> {

    [HideInInspector] public CarInformation currentlyManufacturedCar;
    [HideInInspector] public CarInformation selectedCar;
    [HideInInspector] public List<CarInformation> cars;

    [HideInInspector] public Dictionary<int, DateTime> endOfDevelopment => productionData.endOfDevelopment;
    private List<int> developedCars => productionData.developedCars;
    [HideInInspector] public float upgradeOfCarPercentForLevel = 5;
    [HideInInspector] public int maxUpgradeOfCarLevel = 5;

    [HideInInspector] public List<int>
        prestigeRequired = new List<int>() {0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 5, 6, 7, 8, 9, 10};

    [HideInInspector] public List<float> timeOfDevelopment = new List<float>() {
        0, 0.5f, 2f, 3.5f, 5f, 8f, 11f, 14f, 17f, 20f, 24f, 28f, 32f, 36f, 40f, 48f
    };

    [HideInInspector] public List<float> priceOfDevelopment = new List<float>() {
        0.075f, 0.3f, 1.2f, 4.5f, 19.2f, 48.4f, 76.8f, 153.6f, 307.2f, 614f, 922f, 1382f, 2074f, 3110f, 4666f, 6998f
    };

    [HideInInspector]
    public List<int> carsThatDoNotNeedToBeDiscovered = new List<int>() {0};

    [HideInInspector] public const float upgradePriceMultiplier = 1.1f;

    private const float oneMillion = 1_000_000;

    private ProductionData productionData = new ProductionData();

    private void Start() {
        cars = new List<CarInformation>();
        productionData = Player.Instance.productionData;

        // The id is taken from `cars.Count` before the add, so ids run 0, 1, 2 in table order.
        foreach (var car in Assets.Scripts.Production_line.OfflineIncome.Car.CarTable) {
            var id = cars.Count;
            var newCar = new CarInformation(car.Key, CarStatus.Developed, car.Value, id, true);
            // Status is set before the car is listed; it indexes `prestigeRequired` by id, which
            // needs an entry for every table row.
            SetCarStatus(newCar);
            newCar.TryToSetCarPrice();

            // Saved levels are matched by id. The old entry is swapped for the new object, so
            // later level increments on `cars` items are the ones that get saved.
            var lastVersionCarInformation = productionData.cars.FirstOrDefault(it => it.id == id);
            
            if (lastVersionCarInformation != null) {
                newCar.carValueLevel = lastVersionCarInformation.carValueLevel;
                newCar.projectDevelopmentLevel = lastVersionCarInformation.projectDevelopmentLevel;
                newCar.carConstructionTimeLevel = lastVersionCarInformation.carConstructionTimeLevel;
                productionData.cars.Remove(lastVersionCarInformation);
            }
            
            productionData.cars.Add(newCar);
            cars.Add(newCar);
        }

        productionData.currentlyManufacturedCarId = Player.Instance.productionData.currentlyManufacturedCarId;
        // A saved id is used straight as an index into `cars`.
        currentlyManufacturedCar = cars[productionData.currentlyManufacturedCarId];

        // An end time already in the past gives a zero or negative wait, so that car finishes
        // without a real delay.
        foreach (var developingCar in endOfDevelopment) {
            ContinueDevelopment(developingCar.Key, developingCar.Value);
        }

        Player.Instance.SaveProduction(productionData);
    }

    public void StartDevelopment(int idOfDevelopedCar, float time, long priceOfDevelopment) {
        var utcEndDateTime = Player.DateTimeUtcNow().AddSeconds(time);
        // `Dictionary.Add` throws if this id is already developing, so nothing after it runs and
        // no money is subtracted.
        endOfDevelopment.Add(idOfDevelopedCar, utcEndDateTime);
        Player.Instance.SaveProduction(productionData);
        StartCoroutine(EndDevelopment(idOfDevelopedCar, time));
        Player.SubtractMoney(priceOfDevelopment);
        PanelManager.Instance.TryToRefreshPanel(Panel.AllCars);
    }

    public IEnumerator EndDevelopment(int idOfDevelopedCar, float time) {
        yield return new WaitForSeconds(time);
        endOfDevelopment.Remove(idOfDevelopedCar);

        // This guard keeps `developedCars` free of duplicates even if a car's development ends
        // more than once.
        if (!developedCars.Contains(idOfDevelopedCar)) {
            developedCars.Add(idOfDevelopedCar);
        }

        Player.Instance.SaveProduction(productionData);
        PanelManager.Instance.TryToRefreshPanel(Panel.AllCars);
    }

    private void ContinueDevelopment(int idOfDevelopedCar, DateTime utcEndDateTime) {
        float timeUntilCarIsDeveloped = (float) (utcEndDateTime - Player.DateTimeUtcNow()).TotalSeconds;
        StartCoroutine(EndDevelopment(idOfDevelopedCar, timeUntilCarIsDeveloped));
    }

    public void SetCarStatus(CarInformation car) {
        // Checks run in priority order: too-low prestige wins over developed, which wins over in
        // progress. For example, car 5 needs prestige 2, so at prestige 1 it shows
        // `TooLowPrestige` even if it is already developed.
        if (prestigeRequired[car.id] > Player.Instance.GetPrestige()) {
            car.carStatus = CarStatus.TooLowPrestige;
        }
        else {
            if (developedCars.Contains(car.id)) {
                car.carStatus = CarStatus.Developed;
            }
            else {
                if (endOfDevelopment.ContainsKey(car.id)) {
                    car.carStatus = CarStatus.DevelopmentInProgress;
                }
                else {
                    car.carStatus = CarStatus.CanBeDeveloped;
                }
            }
        }

        Player.Instance.SaveProduction(productionData);
    }

    public void SetCurrentlyManufacturedCar(CarInformation car) {
        currentlyManufacturedCar = car;
        productionData.currentlyManufacturedCarId = currentlyManufacturedCar.id;
        Player.Instance.SaveProduction(productionData);
        PanelManager.Instance.TryToRefreshPanel(Panel.AllCars);

        foreach (var stand in ProductionController.Instance.stands) {
            stand.SetMaterialsRequiredToBuildSubassembly();
            stand.appearance.VisualizeState(true);
        }
    }

    public long GetPriceOfUpgrade(CarInformation car, int currentLvl) {
        // The price is one tenth of the development price, scaled by the next level. For car 1 at
        // level 2: 0.3 × 1,000,000 × 3 / 10 = 90,000.
        return Convert.ToInt64((priceOfDevelopment[car.id] * oneMillion * (currentLvl + 1)) / 10);
    }
    
    public long GetPriceOfDevelopmentOfMostExpensiveDevelopedCar() {
        // Scans from the highest id down, where `priceOfDevelopment` is largest, and returns the
        // first developed car's price. If car 2 is the top developed car, the result is 1,200,000.
        // With no developed car, it returns 0.
        for (int carId = cars.Count - 1; carId >= 0; carId--) {
            if (cars[carId].carStatus == CarStatus.Developed) {
                return Convert.ToInt64(priceOfDevelopment[carId] * oneMillion);
            }
        }
        return 0;
    }

    public void UpdateCarPrices() {
        foreach (var car in cars) {
            car.SetCarPrice();
        }
    }

    public List<CarInformation> GetMostExpensiveCars(int quantity) {
        var list = new List<CarInformation>();
        // Walks from the highest id down. A `quantity` of zero or less never matches the count, so
        // every developed car is returned.
        foreach (var car in Enumerable.Reverse(cars)) {
            if (car.carStatus == CarStatus.Developed) {
                list.Add(car);
                if (list.Count == quantity) {
                    break;
                }
            }
        }
        return list;
    }

    public string GetHumanizedCarType(CarInformation car) {
        // Inserts a space before each capital letter except the first, so "SportsCar" becomes
        // "Sports Car".
        return System.Text.RegularExpressions.Regex.Replace(car.carType.ToString(), "(?!^)([A-Z])", " $1");
    }

    public Sprite GetCarSprite(int id) {
        var sprites = Resources.LoadAll<Sprite>("Sprites/Cars");
        // Only odd positions are used, so id 3 reads sprite 7. The folder is reloaded on every
        // call.
        return sprites[id * 2 + 1];
    }

    public CarInformation GetCarInformation(int id) {
        return cars.FirstOrDefault(it => it.id == id);
    }

    /// <summary>
    /// Returns 0 when no car has this id.
    /// </summary>
    public long GetCarMinPrice(int id) {
        foreach (var car in cars) {
            if (car.id == id) {
                return car.MinPrice();
            }
        }
        return 0;
    }

    public void AddProjectDevelopmentLevel() {
        // `selectedCar` must be set beforehand. It is the same object held in the saved car list,
        // so this save stores the new level.
        selectedCar.projectDevelopmentLevel++;
        Player.Instance.SaveProduction(productionData);
    }

    public void AddCarConstructionTimeLevel() {
        selectedCar.carConstructionTimeLevel++;
        Player.Instance.SaveProduction(productionData);
    }

    public void AddCarValueLevel() {
        selectedCar.carValueLevel++;
        Player.Instance.SaveProduction(productionData);
    }
}
