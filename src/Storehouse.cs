/*
 * Runs the storehouse building. Level, capacity and the upgrade timer are read from a
 * StorehouseData object that Start takes from Player. The raw material stock is held per stand,
 * and buying, selling and capacity checks are measured against it. An upgrade is started or
 * resumed, and a coroutine then advances the timer in fixed steps, saving after each step, until
 * UpgradingCompleted raises capacity and level and notifies other singletons. Speed-ups, crystal
 * skips and offline seconds change only the passed time; the coroutine's next step picks up the
 * completion.
 */
using UnityEngine;
using Assets.Scripts.Production_line.OfflineIncome;
using Production_line.OfflineIncome;
using I2.Loc;
using System.Collections.Generic;
using System.Collections;

public class Storehouse : Singleton<Storehouse>
{
    /// <summary>
    /// These properties read through to data, so they are valid only after Start assigns it.
    /// </summary>
    [HideInInspector]
    public int level
    {
        get
        {
            return data.level;
        }
    }
    [HideInInspector]
    public int capacity
    {
        get
        {
            return data.capacity;
        }
    }
    [HideInInspector]
    public float upgradingTimePassed
    {
        get
        {
            return data.upgradingTimePassed;
        }
    }
    [HideInInspector]
    public float upgradingTimeInSeconds
    {
        get
        {
            return data.upgradingTimeInSeconds;
        }
    }
    [HideInInspector]
    public bool upgradingInProgress
    {
        get
        {
            return data.upgradingInProgress;
        }
    }

    public StorehouseAppearance appearance;

    /// <summary>
    /// Static, so all instances share it; UpdateCanAddMaterials clears it for 0.1 seconds per call.
    /// </summary>
    public static bool canAddMaterialsWithQuickButton = true;

    /// <summary>
    /// Keyed by zero-based stand index, while the public stand methods take one-based numbers and
    /// subtract one. Start creates it empty, so entries must exist before any lookup.
    /// </summary>
    public Dictionary<int, RawMaterial> rawMaterials;

    public StorehouseData data;

    [HideInInspector]
    public int maxCapacity;
    [HideInInspector]
    public List<int> maxCapacitiesOnEraChange;
    [HideInInspector]
    public long upgradingPrice;
    [HideInInspector]
    public int skipCrystalsMaxPrice;
    [HideInInspector]
    public PayButton payButton;
    [HideInInspector]
    public int maxLevel = 49;

    /// <summary>
    /// Credits offline seconds to an upgrade at most once for this instance; nothing here resets
    /// it.
    /// </summary>
    private bool offlineTimeAdded;

    public void StartUpgrading()
    {
        data.upgradingTimePassed = 0;
        data.upgradingTimeInSeconds = Singleton<UpgradeTimeAndPrice>.Instance.GetParkingAndStorehouseUpgradeTime(level + 1);
        // The flag must be true before the coroutine starts, or its while loop exits at once.
        data.upgradingInProgress = true;
        StartCoroutine(UpdateUpgrading());
        appearance.OnStartUpgrading();
        Player.SubtractMoney(upgradingPrice);
        Singleton<Sounds>.Instance.PlaySound(SoundName.BuildingOrUpgradingStarted);
    }

    /// <summary>
    /// Resumes a saved upgrade without resetting the timer or charging again.
    /// </summary>
    public void ContinueUpgrading()
    {
        StartCoroutine(UpdateUpgrading());
        appearance.OnStartUpgrading();
    }

    public void ReduceUpgradeTime()
    {
        if (upgradingInProgress)
        {
            // Each call adds 45% of the total, capped at the total. With 100 s total and 70 s
            // passed, 115 is clamped to 100.
            const float percentage = 0.45f;
            data.upgradingTimePassed += percentage * upgradingTimeInSeconds;
            if (data.upgradingTimePassed > upgradingTimeInSeconds)
            {
                data.upgradingTimePassed = upgradingTimeInSeconds;
            }
            appearance.UpdateUpgradingTimeLeft();
        }
    }

    public void SkipUpgradeTime()
    {
        if (upgradingInProgress)
        {
            data.upgradingTimePassed = upgradingTimeInSeconds;
            appearance.UpdateUpgradingTimeLeft();
        }
        // Sits outside the check, so crystals are charged whether or not an upgrade is running.
        Player.SubtractCrystals(payButton.price);
    }

    public float UpgradingTimeLeft()
    {
        // Goes negative when passed time overshoots the total, which offline seconds and coroutine
        // steps allow.
        return upgradingTimeInSeconds - upgradingTimePassed;
    }

    public void OnOfflineIncomeWasCalculated(OfflineStorehouse offlineStorehouse)
    {
        for (int i = 0; i < Singleton<ProductionController>.Instance.stands.Count; ++i)
        {
            // Only lowers stock to the offline count and never raises it. With 30 held and 25
            // offline, 5 are subtracted; with 20 held, nothing changes.
            int difference = rawMaterials[i].quantity - offlineStorehouse.GetResourceCount(i);
            if (difference > 0)
            {
                rawMaterials[i].Substract(difference, false);
            }
        }
    }

    public IEnumerator TryToAddOfflineTimeForUpgrading(float delay, int offlineSeconds)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        if (upgradingInProgress && !offlineTimeAdded)
        {
            // Added unclamped; if this exceeds the remaining time, UpdateUpgrading completes the
            // upgrade on its next step.
            data.upgradingTimePassed += offlineSeconds;
            offlineTimeAdded = true;
        }
    }

    public void StartUpdateCanAddMaterialsWitQuickButton()
    {
        StartCoroutine(UpdateCanAddMaterials());
    }

    public int GetAddedCapacity(int _upgrade)
    {
        var _additionalCapacityList = new List<int> { 10, 20, 50, 100, 200, 400, 750, 1000, 1500, 2000 };
        // Integer division groups upgrades in fives offset by one. Upgrades 0–3 add 10, 4–8 add
        // 20, 9–13 add 50, and 44–48 add 2000; only _upgrade 0 to 48 has an entry.
        return _additionalCapacityList[(_upgrade + 1) / 5];
    }

    public int GetCapacity()
    {
        // Includes the Bonuses amount, which the private GetCapacity(int) overload leaves out.
        return capacity + Singleton<Bonuses>.Instance.GetAddedStorehouseUpgrade();
    }

    public string GetStorehouseCapacity()
    {
        int quantity = GetSumOfMaterials();
        return LocalizationManager.GetTextTranslation("Pojemność magazynu") + " " + quantity.ToString() + "/" + GetCapacity().ToString();
    }

    public bool IsAtMaxLevel()
    {
        // With maxLevel 49, this is true from level 48, the level whose capacity
        // GetCapacity(maxLevel) yields.
        return level >= maxLevel - 1;
    }

    public List<int> GetListOfMaxCapacitiesOnEraChange()
    {
        var list = new List<int> {0};
        int levelFirstEraStock = 9;
        int leveldelta = 10;
        int level = levelFirstEraStock;
        int era = 0;
        int maxEra = Singleton<Era>.Instance.maxEra;
        // Samples GetCapacity(level + 1) at levels ten apart starting at 9, with the level for the
        // era before maxEra lowered by one. If maxEra were 5, the levels would be 9, 19, 29, 39
        // and 48, giving six entries with the leading 0.
        while (level <= maxLevel)
        {
            list.Add(GetCapacity(level + 1));
            ++era;
            level = levelFirstEraStock + era * leveldelta - ((era + 1 == maxEra ? 1 : 0)); // +-1 because of additional upgrade in the last era
        }
        return list;
    }

    public bool FirstMaterialsAreAvailable()
    {
        return IsThereEnoughMaterials(1);
    }

    public bool IsThereEnoughMaterials(int standNumber)
    {
        // Stand 1 reads rawMaterials[0] and stands[0].
        return rawMaterials[standNumber - 1].quantity >= Singleton<ProductionController>.Instance.stands[standNumber - 1].materialsRequiredToBuildSubassembly;
    }

    public int GetMaterialsOnStand(int standNumber)
    {
        return rawMaterials[standNumber - 1].quantity;
    }

    public long GetPriceOfMaterialsNeededToBuildCar(Dictionary<CarParams, int> resources)
    {
        long price = 0;

        // resources must hold all five CarParams keys; prices include the discount.
        price += GetPriceForBuyingMaterials(1, resources[CarParams.FirstResource], true);
        price += GetPriceForBuyingMaterials(2, resources[CarParams.SecondResource], true);
        price += GetPriceForBuyingMaterials(3, resources[CarParams.ThirdResource], true);
        price += GetPriceForBuyingMaterials(4, resources[CarParams.FourthResource], true);
        price += GetPriceForBuyingMaterials(5, resources[CarParams.FifthResource], true);

        return price;
    }

    private int GetCapacity(int _upgrade)
    {
        // Starts from a fresh StorehouseData's default capacity and adds GetAddedCapacity for
        // upgrades 0 to _upgrade - 2, the same steps UpgradingCompleted applies one level at a
        // time. GetCapacity(3) is the default plus 10 + 10.
        int _capacity = new StorehouseData().capacity;
        for (int i = 0; i < _upgrade - 1; ++i)
        {
            _capacity += GetAddedCapacity(i);
        }
        return _capacity;
    }

    private int GetSumOfMaterials()
    {
        int quantity = 0;

        foreach (var _material in rawMaterials)
        {
            quantity += _material.Value.quantity;
        }

        return quantity;
    }

    public void SubstractRawMaterialsFromStand(int standNumber, int quantity)
    {
        rawMaterials[standNumber - 1].Substract(quantity, true);
        Singleton<PanelManager>.Instance.TryToRefreshInformationInPanel(Panel.RawMaterials);
    }

    public void AddRawMaterialsToStand(int standNumber, int quantity, int price)
    {
        // Charges before adding and does no capacity check; ThereIsEnoughCapacity is the separate
        // test.
        Player.SubtractMoney(price);
        rawMaterials[standNumber - 1].Add(quantity);
    }

    public bool ThereIsEnoughCapacity(int quantity)
    {
        // 95 stored of 100 accepts 5 more but not 6.
        return GetSumOfMaterials() + quantity <= GetCapacity();
    }

    public void UpgradingCompleted()
    {
        // Clearing the flag first makes UpdateUpgrading's loop end after its current wait and
        // save. Capacity grows by the old level's amount before level is incremented.
        data.upgradingInProgress = false;
        data.capacity += GetAddedCapacity(level);
        data.level++;

        Singleton<Era>.Instance.TryToAddEra();
        Singleton<Player>.Instance.SaveStorehouse(data);
        Singleton<Forklift>.Instance.UpdateRouteEndAndLeftBoxPosition();

        appearance.OnFinishUpgrading();
        if (Singleton<Subassemblies>.Instance.upgradingIsInProgress)
        {
            StartCoroutine(Singleton<Subassemblies>.Instance.CreateNewSubassembly(0));
        }

        Singleton<ProductionController>.Instance.UpdateQuickButtonsForAllStands();
        Singleton<Sounds>.Instance.PlaySound(SoundName.BuildingOrUpgradingFinished);
        Singleton<Achievements>.Instance.SetAmountForAchievement(data.level + 1, AchievementType.Storehouse);
    }

    public int GetPriceForSelingMaterials(int standNumber, int quantity)
    {
        return rawMaterials[standNumber - 1].PriceSell() * quantity;
    }

    public int GetPriceForBuyingMaterials(int standNumber, int quantity, bool includeDiscount = false)
    {
        return rawMaterials[standNumber - 1].GetPrice(includeDiscount) * quantity;
    }

    private IEnumerator UpdateCanAddMaterials()
    {
        canAddMaterialsWithQuickButton = false;
        // Overlapping calls can re-enable the flag sooner than 0.1 seconds after the latest call,
        // because the earlier coroutine resets it.
        yield return new WaitForSeconds(0.1f);
        canAddMaterialsWithQuickButton = true;
    }

    private IEnumerator UpdateUpgrading()
    {
        while (upgradingInProgress)
        {
            // One step is added before each wait, and completion is checked right after each
            // increment.
            data.upgradingTimePassed += Singleton<ProductionController>.Instance.upgradeAndBuildFrequency;
            if (upgradingTimePassed >= upgradingTimeInSeconds)
            {
                UpgradingCompleted();
            }
            yield return new WaitForSeconds(Singleton<ProductionController>.Instance.upgradeAndBuildFrequency);
            Singleton<Player>.Instance.SaveStorehouse(data);
        }
        yield break;
    }

    private IEnumerator UpdateAppearanceInNextFrame()
    {
        // Defers the appearance refresh to the next frame, after this frame's Start methods have
        // run.
        yield return null;
        appearance.UpdateAppearance();
    }

    private void Start()
    {
        data = Singleton<Player>.Instance.storehouseData;
        StartCoroutine(UpdateAppearanceInNextFrame());

        if (data.upgradingInProgress)
        {
            ContinueUpgrading();
        }

        // Both values use the private overload and so ignore bonuses.
        maxCapacity = GetCapacity(maxLevel);
        maxCapacitiesOnEraChange = GetListOfMaxCapacitiesOnEraChange();
        rawMaterials = new Dictionary<int, RawMaterial>();
    }
}
