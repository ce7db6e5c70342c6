/*
 * Drives how one parking lot looks on screen. It swaps the lot's graphics prefab to match the
 * parking level, and during an upgrade it shows a timer whose skip buttons call back into the
 * parking. Start defers the first appearance refresh by one frame. OnStartUpgrading hides the
 * normal visuals and starts a coroutine that refreshes the remaining time and the crystal skip
 * price. OnFinishUpgrading destroys the timer and restores the visuals. The skip price ceiling and
 * the pay button are stored on the parking object, and InstantiateTimer creates them before any
 * price is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System;
using I2.Loc;

public class ParkingAppearance : MonoBehaviour
{
    public GameObject upgradeButton;
    public GameObject graphicsContainer;
    public Parking parking;
    public GameObject timer;
    public GameObject parkingIsFull;
    public TextMeshProUGUI numberOfCarsAndParkingCapacity;
    public ParkingProgressbar parkingProgressbar;
    public GameObject upgradingContainer;
    public GameObject carsContainer;

    [HideInInspector]
    public GameObject timerContainer;
    [HideInInspector]
    public int appearanceLevel;
    [HideInInspector]
    public bool updateAppearance = true;

    Text upgradingTimeLeft;
    TextMeshProUGUI skipCrystalsCount;
    float updateInterval = 1;

    private void Start()
    {
        StartCoroutine(UpdateAppearanceInNextFrame());
    }

    public void UpdateAppearance()
    {
        if (updateAppearance == false)
        {
            return;
        }

        // Appearance is derived from level + 1. For example, level 7 gives 8, and 5 + (8 - 5) / 2
        // = 6.
        int appearanceLevelToSet = GetParkingAppearanceLevel(parking.level + 1);
        if (appearanceLevel != appearanceLevelToSet)
        {
            appearanceLevel = appearanceLevelToSet;
            // The old graphic is removed only when there is exactly one child, since a single
            // graphic child is expected. Destroy takes effect at the end of the frame, after the
            // new prefab is added.
            if (graphicsContainer.transform.childCount == 1)
            {
                Destroy(graphicsContainer.transform.GetChild(0).gameObject);
            }
            // The prefab is looked up by the appearance level number inside the Resources folder.
            var prefab = (GameObject)Resources.Load("Sprites/Parking/Containers/" + appearanceLevel.ToString());
            Instantiate(prefab, graphicsContainer.transform);
        }
        upgradeButton.SetActive(true);
    }

    private IEnumerator UpdateAppearanceInNextFrame()
    {
        // Yielding null resumes on the next frame, so this first refresh runs after every Start
        // call of the current frame.
        yield return null;
        UpdateAppearance();
    }

    public void OnStartUpgrading()
    {
        StartCoroutine(UpdateUpgradingUI());
        numberOfCarsAndParkingCapacity.gameObject.SetActive(false);
        graphicsContainer.SetActive(false);
        carsContainer.SetActive(false);

        Instantiate(Resources.Load("Animations/Upgrading parking"), upgradingContainer.transform);
        // The progress bar is hidden only while a car is being sold. OnFinishUpgrading re-shows it
        // under the same condition.
        if (CarSeller.Instance.isCurrentlySellingCar)
        {
            parkingProgressbar.gameObject.SetActive(false);
        }
    }

    internal IEnumerator UpdateUpgradingUI()
    {
        upgradeButton.SetActive(false);
        InstantiateTimer();
        UpdateUpgradingTimeLeft();

        // The first wait is half an interval, so later refreshes fall midway between whole seconds
        // of progress.
        yield return new WaitForSeconds(updateInterval / 2);

        // The loop ends on its own once the passed time reaches the total, and it never refreshes
        // after that.
        while (parking.upgradingTimePassed < parking.upgradingTimeInSeconds)
        {
            UpdateUpgradingTimeLeft();
            SetSkipCrystalsButtonText(parking.upgradingTimePassed / parking.upgradingTimeInSeconds);
            yield return new WaitForSeconds(updateInterval);
        }
    }

    void InstantiateTimer()
    {
        timerContainer = Instantiate((GameObject)Resources.Load("Build or upgrade timer"), timer.transform);

        TextMeshProUGUI title = timerContainer.transform.Find("Frame/In progress").GetComponent<TextMeshProUGUI>();
        title.text = LocalizationManager.GetTextTranslation("Trwa modernizacja:");

        upgradingTimeLeft = timerContainer.transform.Find("Frame/Time").GetComponent<Text>();

        Button skipCrystalsButton = timerContainer.transform.Find("Skip currency button").GetComponent<Button>();

        // The local function captures this component's parking, so each click skips that lot's
        // upgrade.
        skipCrystalsButton.onClick.AddListener(skiptime);
        void skiptime()
        {
            parking.SkipUpgradeTime();
        }

        skipCrystalsCount = skipCrystalsButton.transform.Find("Skip").GetComponent<TextMeshProUGUI>();
        // The ceiling is computed from the level at upgrade start. It must be set before
        // SetSkipCrystalsButtonText, which clamps the price to it.
        parking.skipCrystalsMaxPrice = UpgradeTimeAndPrice.Instance.AmountOfCrystalsToSkipUpgradeOfParkingOrStorehouse(parking.level);
        // SetSkipCrystalsButtonText writes to this pay button, so it fails if called before
        // InstantiateTimer has run.
        parking.payButton = skipCrystalsButton.gameObject.AddComponent<PayButton>();
        SetSkipCrystalsButtonText(0);
        StartCoroutine(parking.payButton.UpdateSetInteractable(PayButtonType.Crystals, updateInterval));


        Button skipHalfTimeButton = timerContainer.transform.Find("Reduce by 45% button").GetComponent<Button>();
        skipHalfTimeButton.onClick.AddListener(() => { ShowAdAndReduceUpgradeTime(); });

    }

    void SetSkipCrystalsButtonText(float upgradingNormalizedPart)
    {
        // The price scales with the remaining fraction and is rounded up, then kept within 1 and
        // the ceiling. With a ceiling of 30, progress 0.5 gives 15, and progress 0.99 gives
        // ceil(0.3) = 1.
        parking.payButton.price =
         Convert.ToUInt64(Mathf.Clamp(Mathf.CeilToInt((1 - upgradingNormalizedPart) * parking.skipCrystalsMaxPrice), 1, parking.skipCrystalsMaxPrice));
        skipCrystalsCount.text = LocalizationManager.GetTextTranslation("Pomiń") + " " +
            parking.payButton.price.ToString() + " " + Sprites.crystalsSprite;
    }

    public int GetParkingAppearanceLevel(int parkingLevel)
    {
        // Levels below 5 map one to one. From 5 on, each two levels share an appearance, so 5 and
        // 6 give 5 and 7 gives 6.
        int maxNormalLevel = 5;
        if (parkingLevel < maxNormalLevel)
        {
            return parkingLevel;
        }
        return maxNormalLevel + (parkingLevel - maxNormalLevel) / 2;
    }

    public void UpdateUpgradingTimeLeft()
    {
        float timeLeft = parking.upgradingTimeInSeconds - parking.upgradingTimePassed;
        upgradingTimeLeft.text = DisplayedLeftTime.WithoutSquareBrackets(timeLeft);
    }

    public void OnFinishUpgrading()
    {
        Destroy(timerContainer);
        UpdateParkingIsFullLabel();
        UpdateNumberOfCarsAndParkingCapacity();
        numberOfCarsAndParkingCapacity.gameObject.SetActive(true);
        graphicsContainer.SetActive(true);
        carsContainer.SetActive(true);
        UpdateAppearance();
        if (CarSeller.Instance.isCurrentlySellingCar)
        {
            parkingProgressbar.gameObject.SetActive(true);
        }

        // This removes the upgrading animation spawned in OnStartUpgrading.
        if (upgradingContainer.transform.childCount > 0)
        {
            Destroy(upgradingContainer.transform.GetChild(0).gameObject);
        }
    }
    void ShowAdAndReduceUpgradeTime()
    {
        Ads.Instance.ShowAd();
        parking.ReduceUpgradeTime();
    }
    public void UpdateParkingIsFullLabel()
    {
        // The label is shown exactly when no parking spot is free.
        parkingIsFull.SetActive(parking.HasFreeParkingSpots() == false);
    }

    public void UpdateNumberOfCarsAndParkingCapacity()
    {
        // The label is shown as parked cars over total spots, such as "3/8".
        numberOfCarsAndParkingCapacity.text = parking.parkingCars.Count + "/" + parking.NumberOfParkingSpots();
    }

    public void SetProgressbarValue(float progressNormalized)
    {
        parkingProgressbar.SetValue(progressNormalized);
    }

    public void HideProgressbar()
    {
        // The bar is reset to zero before it is hidden, so it starts empty when shown again.
        parkingProgressbar.SetValue(0);
        parkingProgressbar.gameObject.SetActive(false);
    }

    public void ShowProgressbar()
    {
        parkingProgressbar.gameObject.SetActive(true);
    }
}
