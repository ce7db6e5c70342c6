/*
 * A debug panel whose button and toggle handlers shortcut game flow: spawning or selling parking
 * cars one per second through coroutines, finishing stands, hiring workers, moving the clock,
 * switching the API stage and changing currencies. Toggle handlers copy each toggle's state into a
 * public flag. SetShorterTime also sets the static isDelayForApiOn. Both time jumps route through
 * OnAddedTime, so shift, top bar, pay and training follow the new Player dateTime. Start hides the
 * button container and labels the active API stage. Update writes a smoothed frame rate every
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Testing : Singleton<Testing>
{
    public GameObject buttonsContainer;
    public Text fps;
    public Text shift;
    public Button hideShowButtonsButtons;
    public Text hideShowButtonsText;
    [HideInInspector]
    public bool shorterTime;
    public Toggle shorterTimeToggle;
    [HideInInspector]
    public bool singleTap;
    public Toggle singleTapToggle;
    [HideInInspector]
    public bool dailyLoginShorterTime;
    public Toggle dailyLoginShorterTimeToggle;
    [HideInInspector]
    public bool serverError;
    public Toggle serverErrorToggle;
    public Toggle overUIToggle;
    public Text apiText;
    public const float apiDelay = 10;
    public static bool isDelayForApiOn = false;
    [HideInInspector]
    public int companyPoints;
    private bool hideShowButtons;
    private const bool debugMode = false;

    void Start()
    {
        buttonsContainer.SetActive(false);
        apiText.text = ApiManager.stage ? "stage" : "prod";
    }

    private void Update()
    {
        // The rate is truncated, not rounded: a smoothDeltaTime of 0.0167 s gives 59.88, shown as
        // 59.
        fps.text = ((int)(1 / Time.smoothDeltaTime)).ToString();
    }

    IEnumerator NotImmediatelyAddCars(int numberOfCars)
    {
        for (var i = 0; i < numberOfCars; i++)
        {
            // A full parking still uses up one iteration and skips the wait, so later iterations
            // run with no pause between them.
            if (Parking.Instance.HasFreeParkingSpots())
            {
                // The Subassembly is taken from the prefab's own component rather than a new
                // instance, and its data is replaced before it is handed over.
                Subassembly subassembly = Subassemblies.Instance.subassemblyPrefab.GetComponent<Subassembly>();
                subassembly.data = new SubassemblyData();
                subassembly.data.carInformation = Production.Instance.currentlyManufacturedCar;
                Parking.Instance.CreateParkingCar(subassembly);
                yield return new WaitForSeconds(1);
            }
        }
    }

    public void AddCars(int numberOfCars)
    {
        // The string overload allows one argument and lets the coroutine be stopped by name.
        StartCoroutine("NotImmediatelyAddCars", numberOfCars);
    }

    IEnumerator NotImmediatelySellCars(int numberOfCars)
    {
        for (var i = 0; i < numberOfCars; i++)
        {
            ParkingCar parkingCar = Parking.Instance.GetRandomCar();

            // A null car means none is left to sell, so the remaining count is dropped.
            if (parkingCar != null)
            {
                CarSeller.Instance.SellCar(parkingCar);
                yield return new WaitForSeconds(1);
            }
            else
                break;
        }
    }

    public void SellCars(int numberOfCars)
    {
        StartCoroutine("NotImmediatelySellCars", numberOfCars);
    }

    public void BuildAllStands()
    {
        foreach (var stand in ProductionController.Instance.stands)
        {
            // Only Available or Hidden stands are built; stands in any other state are left as
            // they are.
            if (stand.state == StandState.Available || stand.state == StandState.Hidden)
            {
                stand.BuildingCompleted();
            }
        }
    }

    public void UpgradeStands()
    {
        foreach (var item in ProductionController.Instance.stands)
        {
            item.UpgradingCompleted();
        }
    }

    public void EmployAllWorkers()
    {
        // When the pool is empty, a fresh set of candidates is generated first.
        if (HumanResources.data.notEmployedWorkers.Count == 0)
        {
            HumanResources.Instance.NewNotEmployedWorkers();
        }

        // The bound is inclusive, so numberOfShifts = 3 runs shifts 0 to 3, four passes.
        for (int shift = 0; shift <= ProductionController.Instance.numberOfShifts; shift++)
        {
            for (int standNumber = 0; standNumber < ProductionController.Instance.numberOfStands; standNumber++)
            {
                // Stands are looked up by number standNumber + 1, since numbering starts at 1.
                // First throws InvalidOperationException when no unemployed worker matches the
                // shift and stand name.
                HumanResources.Instance.EmployWorker(
                    HumanResources.data.notEmployedWorkers.First(worker => worker.workInformation.shift == shift && worker.workInformation.standName == ProductionController.Instance.stands.First(stand => stand.number == standNumber + 1).standName));
            }

            // Each shift also hires one worker for the "Konserwator" post.
            HumanResources.Instance.EmployWorker(
                    HumanResources.data.notEmployedWorkers.First(worker => worker.workInformation.shift == shift && worker.workInformation.standName == "Konserwator"));
        }
    }

    public void AddDay()
    {
        Singleton<Player>.Instance.dateTime = Singleton<Player>.Instance.dateTime.AddHours(24);

        OnAddedTime();
    }

    public void ChangeShifts()
    {
        Singleton<Player>.Instance.dateTime = Singleton<Player>.Instance.dateTime.AddHours(8);
        OnAddedTime();
    }
    
    void OnAddedTime()
    {
        // The shift is updated before the top bar shows the new time. Pay and training coroutines
        // are then started with an argument of 0.
        ProductionController.Instance.UpdateShift(Singleton<Player>.Instance.dateTime);
        TopBar.Instance.UpdateDateTime(Singleton<Player>.Instance.dateTime);
        StartCoroutine(HumanResources.Instance.PayToWorkers(0));
        StartCoroutine(HumanResources.Instance.AddAvailableTrainingToWorkers(0));
    }

    public void ToggleApi()
    {
        // The flag is flipped before the scene reload, so the reloaded Game scene and Load use the
        // new stage.
        ApiManager.stage = !ApiManager.stage;
        SceneManager.LoadScene("Game");
        Singleton<Player>.Instance.Load();
    }

    public void HideShowButtons()
    {
        // True means the buttons are hidden, so the label offers to show them again.
        hideShowButtons = !hideShowButtons;
        hideShowButtonsText.text = hideShowButtons ? "Show buttons" : "Hide Buttons";

        // Only direct children of "Container" that carry a Button or Toggle are changed. This
        // handler's own button stays visible so the panel can be restored.
        foreach (Transform obj in gameObject.transform.Find("Container"))
        {
            if (obj.GetComponent<Button>() != null || obj.GetComponent<Toggle>() != null)
            {
                if(obj != hideShowButtonsButtons.transform)
                    obj.gameObject.SetActive(!hideShowButtons);
            }
        }
    }

    public void Powerups()
    {
        // The flag is set before the reload so the new Game scene starts in testing mode.
        PowerupsController.isTestingMode = true;
        SceneManager.LoadScene("Game");
        Singleton<Player>.Instance.Load();
    }

    public void ResetSavegame()
    {
        // The save is cleared before leaving for the Register scene.
        SaveGame.ClearSavedGame();
        SceneManager.LoadScene("Register");
    }

    public void LeaveCompany()
    {
        Singleton<Company>.Instance.OnLeavingCompany();
    }

    public void AddAvailableTraining()
    {
        HumanResources.Instance.AddAvailableTrainingForAllWorkers(10);
    }

    public void SetSingleTap()
    {
        singleTap = singleTapToggle.isOn;
    }

    public void DailyLoginShorterTime()
    {
        dailyLoginShorterTime = dailyLoginShorterTimeToggle.isOn;
        // The rewards table is rebuilt and the next claim time recomputed under the new timing
        // flag.
        DailyLogin.Instance.AddNewDataToRewardsTable(false);
        DailyLogin.Instance.UpdateNearestTimeAfterPlayerCanAcceptReward();
    }

    public void SetShorterTime()
    {
        shorterTime = shorterTimeToggle.isOn;
        isDelayForApiOn = shorterTime;
    }

    public void SetServerError()
    {
        serverError = serverErrorToggle.isOn;
    }

    public void ButtonsOverUI()
    {
        if (overUIToggle.isOn)
        {
            // As the last sibling, the panel draws above other UI under the same parent.
            transform.SetAsLastSibling();
        }
        else
        {
            transform.SetAsFirstSibling();
        }
    }

    public void AddPrestige()
    {
        Player.AddPrestige();
    }

    public void AddCrystals(int amount)
    {
        Player.AddCrystals(amount);
    }

    public void AddMoney(int amount)
    {
        Player.AddMoney(amount);
    }

    public void SubtractMoney(int amount)
    {
        Player.SubtractMoney(amount);
    }

    public void SetTimeScale(float timeScale)
    {
        // 0 pauses scaled time, and 2 runs it twice as fast.
        Time.timeScale = timeScale;
    }

    public void AddCompanyPoints(int amount)
    {
        companyPoints += amount;
    }

public void MoveTopBar()
{
    float points = 140;
    // Each call moves the top bar 140 units lower, and repeated calls add up.
    TopBar.Instance.gameObject.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, points);
}

public static void OnGameWasStarted()
{
    // Resets to prod, the label Start shows when stage is false.
    ApiManager.stage = false;
}

}
