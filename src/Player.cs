/*
 * Keeps the player's currencies, counters and every feature's saved state on one singleton, and
 * moves them between memory, the SaveGame store, the top bar UI and the server API. Load runs when
 * the save store signals that loading is done: it reads each key, falls back to a fresh or default
 * object when a key is missing, and starts the in-game clock. Each Set method follows one order:
 * write the field, raise an event, persist, refresh the top bar, report to ApiManager. Money is an
 * unsigned magnitude plus a debt flag, so every add and subtract works out the sign by hand.
 * Prestige and bankruptcy wipe factory state by deleting save keys, so the next Load rebuilds
 * those objects from defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class Player : Singleton<Player>
{
    /// <summary>
    /// The constructor is protected, so code outside the class hierarchy cannot call new on Player;
    /// the shared object is reached through Instance.
    /// </summary>
    protected Player() {}

    [HideInInspector] public string nick;
    [HideInInspector] public string countryCode;
    [HideInInspector] public string company;

    [HideInInspector] public BonusesData bonusesData;
    [HideInInspector] public MailboxData mailboxData;
    [HideInInspector] public DailyLoginData dailyLoginData;
    [HideInInspector] public TasksData tasksData;
    [HideInInspector] public ProductionControllerData productionControllerData;
    [HideInInspector] public StorehouseData storehouseData;
    [HideInInspector] public EraData eraData;
    [HideInInspector] public HumanResourcesData humanResourcesData;
    [HideInInspector] public ProductionData productionData;
    [HideInInspector] public ParkingData parkingData;
    [HideInInspector] public CarSellerData carSellerData;
    [HideInInspector] public SubassembliesData subassembliesData;
    [HideInInspector] public MerchantData merchantData;
    [HideInInspector] public DateTime dateTime;
    [HideInInspector] public DateTime startOrCollectedOfDaysAchievementDateTime;
    [HideInInspector] public TutorialData tutorialData;
    [HideInInspector] public BankruptcyData bankruptcyData;
    [HideInInspector] public AchievementsData achievementsData;
    [HideInInspector] public CompanyMembersData companyMembersData;
    [HideInInspector] public CompanyChatData companyChatData;
    [HideInInspector] public CompanyTasksData companyTasksData;
    [HideInInspector] public LeaveCompanyData leaveCompanyData;
    [HideInInspector] public TakingOverCompanyData takingOverCompanyData;
    [HideInInspector] public SettingsData settingsData;
    [HideInInspector] public CountriesNamesData countriesNamesData;
    [HideInInspector] public DetectionOfCheatingData detectionOfCheatingData;
    [HideInInspector] public ReportProblemData reportProblemData;
    /// <summary>
    /// How many times faster game time runs than real time; the clock coroutine and AddOflineTime
    /// both scale by it.
    /// </summary>
    [HideInInspector] public float acceleration = 4;

    [SerializeField]
    private ulong _money;

    [SerializeField]
    private ulong _earnedMoney;

    [SerializeField]
    private ulong _earnedMoneyCurrentPrestige;

    [SerializeField]
    private long _crystals;

    [SerializeField]
    private long _fans;

    [SerializeField]
    private int _prestige;

    /// <summary>
    /// Running sum of every prestige grant's percentage, added to rather than replaced by
    /// AddPercentOfIncreasePriceOfCars.
    /// </summary>
    [SerializeField]
    private float _percentOfIncreasePriceOfCars;

    /// <summary>
    /// Sign of _money. It is saved with every SetMoney call, and it makes HasEnoughMoney return
    /// false for any amount, zero included.
    /// </summary>
    [SerializeField]
    private bool _hasNegativeAmountOfMoney;

    public ulong money => _money;
    public ulong earnedMoney => _earnedMoney;
    public ulong earnedMoneyCurrentPrestige => _earnedMoneyCurrentPrestige;
    public long crystals => _crystals;
    public long fans => _fans;
    public int prestige => _prestige;
    public float percentOfIncreasePriceOfCars => _percentOfIncreasePriceOfCars;
    public bool hasNegativeAmountOfMoney => _hasNegativeAmountOfMoney;
    /// <summary>
    /// Seconds added to the device's UTC clock by DateTimeUtcNow.
    /// </summary>
    public static double serverTimeOffsetInSeconds;
    /// <summary>
    /// Set only around the reset to zero in OnPrestigeAdded, so moneyAmountChanged listeners can
    /// tell a prestige reset from an ordinary change.
    /// </summary>
    [HideInInspector] public bool moneyWillBeReset;
    /// <summary>
    /// Real seconds between clock ticks, set in Start from acceleration; with acceleration 4 it is
    /// 60 / 4 = 15.
    /// </summary>
    private float speedInSeconds;
    /// <summary>
    /// Balance given at registration and restored after bankruptcy.
    /// </summary>
    private ulong startingMoney = 10000;

    /// <summary>
    /// Besides the field, the value is written to the save store and sent to the server each time.
    /// </summary>
    public static void SetEarnedMoney(ulong value)
    {
        Instance._earnedMoney = value;

        SaveGame.SaveUlong("earnedMoney", Instance._earnedMoney);

        ApiManager.Instance.SavePlayersEarnedMoney();
    }

    public static bool HasEnoughMoney(ulong amount)
    {
        // Being in debt always fails the check, whatever the balance magnitude is.
        return !Instance._hasNegativeAmountOfMoney && HasEnough(Instance.money, amount);
    }

    private void Start()
    {
        speedInSeconds = 60 / acceleration;
    }

    public void SaveDetectionOfCheating(DetectionOfCheatingData data)
    {
        SaveGame.SaveString("detectionOfCheating", JsonConvert.SerializeObject(data));
    }

    public static bool HasEnoughFans(long amount)
    {
        return HasEnough(Instance._fans, amount);
    }

    /// <summary>
    /// Game-clock loop. After an initial delay it advances dateTime by acceleration *
    /// speedInSeconds game seconds every speedInSeconds real seconds. With acceleration 4 that is
    /// 60 game seconds every 15 real seconds, so one real minute covers four game minutes. Ticks
    /// outside the Game scene only wait and change nothing. The loop never ends on its own.
    /// </summary>
    private IEnumerator UpdateDateTime(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        while(true)
        {
            if(SceneManager.GetActiveScene().name == "Game")
            {
                // The product acceleration * speedInSeconds always equals 60, so each tick adds
                // one game minute whatever acceleration is.
                dateTime = dateTime.AddSeconds(acceleration * speedInSeconds);
                SaveDateTime();
                TopBar.Instance.UpdateDateTime(dateTime);
                ProductionController.Instance.UpdateShift(dateTime);

                // Days achievement progress is the whole number of game days since the start
                // marker, rounded down; 2.9 days counts as 2.
                Achievements.Instance.SetAmountForAchievement(
                    Convert.ToInt64(
                        Mathf.FloorToInt(
                            (float)(
                                dateTime - startOrCollectedOfDaysAchievementDateTime
                            ).TotalDays
                        )
                    ), 
                    AchievementType.Days
                );
            }

            yield return new WaitForSeconds(speedInSeconds);
        }
    }

    public static void AddMoney(int amount)
    {
        // Convert.ToUInt64 throws OverflowException for a negative int, so this overload and the
        // long overload only accept amounts of zero or more.
        AddMoney(Convert.ToUInt64(amount));
    }

    /// <summary>
    /// Earned totals rise by the full amount even when part of it only pays off debt. Then the
    /// balance is updated depending on the sign flag, an animation plays, and the amount counts
    /// toward the money achievement.
    /// </summary>
    public static void AddMoney(ulong amount)
    {
        SetEarnedMoney(Instance._earnedMoney + amount);
        SetEarnedMoneyCurrentPrestige(Instance._earnedMoneyCurrentPrestige + amount);

        if(!Instance.hasNegativeAmountOfMoney)
        {
            SetMoney(Instance._money + amount, true);
        }
        else
        {
            // In debt: difference is debt minus income. Debt 300 plus income 500 gives -200, so
            // the flag clears and SetMoney(long) stores Math.Abs(-200) = 200 on hand. Debt 500
            // plus income 300 gives 200, which is still positive, so the debt shrinks to 200.
            var difference = Convert.ToInt64(Instance._money) - Convert.ToInt64(amount);
            if(difference <= 0)
            {
                // The flag is cleared before SetMoney so the saved flag matches the new, positive
                // balance.
                Instance._hasNegativeAmountOfMoney = false;
                SetMoney(difference, true);
            }
            else
            {
                SetMoney(Instance._money - amount, true);
            }
        }

        PaymentAnimation.Instance.Show(Convert.ToInt64(amount), Sprites.moneySprite, false);

        Achievements.Instance.AddAmountToAchievement(Convert.ToInt64(amount), AchievementType.Money);
    }

    public static void AddFans(long amount)
    {
        SetFans(Instance._fans + amount);

        PaymentAnimation.Instance.Show(Convert.ToInt64(amount), Sprites.fansSprite, false);

        Achievements.Instance.AddAmountToAchievement(amount, AchievementType.Fans);
    }

    public static DateTime DateTimeUtcNow()
    {
        // Server-adjusted UTC time: device UTC shifted by serverTimeOffsetInSeconds.
        return DateTime.UtcNow.AddSeconds(serverTimeOffsetInSeconds);
    }

    /// <summary>
    /// Bonus levels are keyed by the bonus title; a bonus with no entry counts as level 0.
    /// </summary>
    public int GetBonusLevel(Bonus bonus)
    {
        if(bonusesData.bonusesWithLevels.Keys.Contains(bonus.title))
        {
            return bonusesData.bonusesWithLevels[bonus.title];
        }

        return 0;
    }

    public DateTime GetBonusEndDate(Bonus bonus)
    {
        if(bonusesData.bonusesWithEndDate.Keys.Contains(bonus.title))
        {
            return bonusesData.bonusesWithEndDate[bonus.title];
        }

        // A bonus with no end date returns new DateTime(), which equals DateTime.MinValue.
        return new DateTime();
    }

    /// <summary>
    /// Spending is allowed to push the balance below zero instead of being refused. The flag is
    /// captured before HasEnoughMoney because that check fails for every debt.
    /// </summary>
    public static void SubtractMoney(ulong amount)
    {
        var hasNegativeAmountOfMoney = Instance._hasNegativeAmountOfMoney;
        if(!HasEnoughMoney(amount))
        {
            // Already in debt, the debt grows: 150 + 50 = 200. With positive money that is too
            // small, the balance goes negative: 100 - 250 = -150, and SetMoney(long) stores 150
            // with the flag set.
            Instance._hasNegativeAmountOfMoney = true;

            SetMoney(Convert.ToInt64(Instance._money) + Convert.ToInt64(amount) * (hasNegativeAmountOfMoney ? 1 : -1), true);
        }
        else
        {
            // Enough money and no debt, so plain unsigned subtraction cannot underflow.
            SetMoney(Instance._money - amount, true);
        }

        PaymentAnimation.Instance.Show(Convert.ToInt64(amount), Sprites.moneySprite, true);
    }

    public static void SubtractMoney(long amount)
    {
        SubtractMoney(Convert.ToUInt64(amount));
    }

    /// <summary>
    /// Unlike money, fans are never allowed below the requested amount; the call returns false and
    /// changes nothing.
    /// </summary>
    public static bool SubtractFans(long amount)
    {
        if(!HasEnoughFans(amount)) return false;

        SetFans(Instance._fans - amount);

        return true;
    }

    /// <summary>
    /// Raw materials missing from the storehouse dictionary count as 0.
    /// </summary>
    public int GetRawMaterialQuantity(int rawMaterial)
    {
        if(storehouseData.rawMaterials.ContainsKey(rawMaterial))
        {
            return storehouseData.rawMaterials[rawMaterial];
        }

        return 0;
    }

    /// <summary>
    /// Converts real seconds spent offline into game time: 600 real seconds at acceleration 4 adds
    /// 2400 game seconds.
    /// </summary>
    public void AddOflineTime(long seconds)
    {
        dateTime = dateTime.AddSeconds(seconds * acceleration);
        TopBar.Instance.UpdateDateTime(dateTime);
        SaveDateTime();
    }

    /// <summary>
    /// Raises the lifetime total to the larger of its saved value, the current-prestige total and a
    /// numeric string stored under the PlayerPrefs key TotalCoins. It only writes the field;
    /// nothing is saved here. A non-numeric TotalCoins string makes Convert.ToUInt64 throw
    /// FormatException.
    /// </summary>
    private void UpdateEarnedMoney()
    {
        if(_earnedMoneyCurrentPrestige > _earnedMoney)
        {
            _earnedMoney = _earnedMoneyCurrentPrestige;
        }

        if(PlayerPrefs.HasKey("TotalCoins"))
        {
            var totalEarnedPoints = Convert.ToUInt64(PlayerPrefs.GetString("TotalCoins", "0"));
            if(totalEarnedPoints > _earnedMoney)
            {
                _earnedMoney = totalEarnedPoints;
            }
        }
    }

    /// <summary>
    /// Prestige sequence. The balance and current-prestige earnings go to zero, factory save keys
    /// are removed, and the grants are then added back. Each Add call is preceded by
    /// DoNotShowNextAnimation so the grants appear without payment animations. The granted money
    /// goes through AddMoney, so it also counts toward both earned totals and the money
    /// achievement.
    /// </summary>
    public void OnPrestigeAdded(ulong money, long crystals, long fans, float newPercentOfIncreasePriceOfCars)
    {
        moneyWillBeReset = true;
        // The long overload is used with false, so the top bar is not refreshed for this temporary
        // zero.
        SetMoney(0L, false);
        moneyWillBeReset = false;
        SetEarnedMoneyCurrentPrestige(0);

        ResetFactory();

        PaymentAnimation.Instance.DoNotShowNextAnimation();
        AddMoney(money);

        PaymentAnimation.Instance.DoNotShowNextAnimation();
        AddCrystals(crystals);

        PaymentAnimation.Instance.DoNotShowNextAnimation();
        AddFans(fans);

        AddPercentOfIncreasePriceOfCars(newPercentOfIncreasePriceOfCars);
    }

    /// <summary>
    /// Overwrites the prestige count; like AddPrestige, it still adds 1 to the prestige
    /// achievement, whatever the change was.
    /// </summary>
    public static void SetPrestige(int amount)
    {
        Instance._prestige = amount;
        OnPrestigeWasChanged();
    }

    public static void SetEarnedMoneyCurrentPrestige(ulong amount)
    {
        Instance._earnedMoneyCurrentPrestige = amount;

        SaveGame.SaveUlong("earnedMoneyCurrentPrestige", Instance._earnedMoneyCurrentPrestige);
    }

    /// <summary>
    /// The event fires before the value is saved, so moneyAmountChanged listeners read the new
    /// _money through Instance. The debt flag is saved with the magnitude each time, keeping the
    /// two in step in storage.
    /// </summary>
    public static void SetMoney(ulong amount, bool uiNeedsToBeUpdated = true)
    {
        Instance._money = amount;

        EventManager.TriggerEvent("moneyAmountChanged");

        SaveGame.SaveUlong("money", Instance._money);
        SaveGame.SaveBool("hasNegativeAmountOfMoney", Instance.hasNegativeAmountOfMoney);

        if(uiNeedsToBeUpdated)
        {
            TopBar.Instance.UpdateMoney();
        }

        ApiManager.Instance.SavePlayersMoney();
    }

    public void SaveAchievements(AchievementsData data)
    {
        SaveGame.SaveString("achievements", JsonConvert.SerializeObject(data));
    }

    /// <summary>
    /// Listeners are added here and removed in OnDisable with the same delegates, so a disabled
    /// Player does not react to loading or registration.
    /// </summary>
    private void OnEnable()
    {
        EventManager.AddListener("saveGameLoadingCompleted", Load);
        EventManager.AddListener<string, string>("registered", OnRegistered);
    }

    /// <summary>
    /// Registration with an empty or null nick is ignored. Otherwise the new account gets
    /// startingMoney, 25 crystals and a game clock starting at local now, which is also the start
    /// of the days achievement. The clock coroutine is started here and the initial values are
    /// saved.
    /// </summary>
    private void OnRegistered(string nick, string authToken)
    {
        if(string.IsNullOrEmpty(nick))
        {
            return;
        }

        this.nick = nick;
        SaveGame.SaveString("nick", nick);
        SetMoney(startingMoney, false);
        SetCrystals(25, false);
        // DateTime.Now is local time, unlike DateTimeUtcNow.
        dateTime = DateTime.Now;
        startOrCollectedOfDaysAchievementDateTime = dateTime;
        StartCoroutine(UpdateDateTime(0.5f));
        SaveDateTime();
        SaveStartOrCollectedOfDaysAchievementDateTime();
        PlayerPrefs.SetString(SaveGame.ON_NICK_WAS_SAVED, this.nick);
        Fabric.Crashlytics.Crashlytics.SetUserName(this.nick);
    }

    public static bool SubtractCrystals(ulong amount)
    {
        // Convert.ToInt64 throws OverflowException for values above long.MaxValue.
        return SubtractCrystals(Convert.ToInt64(amount));
    }

    /// <summary>
    /// Called when the saveGameLoadingCompleted event fires. A missing key gives a new object, or
    /// for the fields read with default(...), the type's default value. dailyLoginData keeps
    /// whatever it already held when its key is missing. Each call starts another clock coroutine.
    /// </summary>
    public void Load()
    {
        nick = SaveGame.GetString("nick");
        countryCode = SaveGame.GetString("countryCode");
        company = SaveGame.GetString("company");
        _money = SaveGame.GetUlong("money", 0);
        _hasNegativeAmountOfMoney = SaveGame.GetBool("hasNegativeAmountOfMoney", false);
        _earnedMoney = SaveGame.GetUlong("earnedMoney", 0);
        _earnedMoneyCurrentPrestige = SaveGame.GetUlong("earnedMoneyCurrentPrestige", 0);
        _crystals = SaveGame.GetLong("crystals");
        _fans = SaveGame.GetLong("fans");
        _prestige = SaveGame.GetInt("prestige");
        _percentOfIncreasePriceOfCars = SaveGame.GetFloat("percentOfIncreasePriceOfCars");

        var bonusesDataJson = SaveGame.GetString("bonuses");
        bonusesData = bonusesDataJson == null ? new BonusesData() : JsonConvert.DeserializeObject<BonusesData>(bonusesDataJson);

        var mailboxDataJson = SaveGame.GetString("mailbox");
        mailboxData = mailboxDataJson == null ? new MailboxData() : JsonConvert.DeserializeObject<MailboxData>(mailboxDataJson);

        var dailyLoginDataJson = SaveGame.GetString("dailyLogin");
        if(dailyLoginDataJson != null)
        {
            dailyLoginData = JsonConvert.DeserializeObject<DailyLoginData>(dailyLoginDataJson);
        }

        var tasksJson = SaveGame.GetString("tasks");
        tasksData = tasksJson == null ? default(TasksData) : JsonConvert.DeserializeObject<TasksData>(tasksJson);

        var productionControllerJson = SaveGame.GetString("productionController");
        productionControllerData = productionControllerJson == null ? new ProductionControllerData() : JsonConvert.DeserializeObject<ProductionControllerData>(productionControllerJson);

        var storehouseJson = SaveGame.GetString("storehouse");
        storehouseData = storehouseJson == null ? new StorehouseData() : JsonConvert.DeserializeObject<StorehouseData>(storehouseJson);

        var eraJson = SaveGame.GetString("era");
        eraData = eraJson == null ? default(EraData) : JsonConvert.DeserializeObject<EraData>(eraJson);

        var humanResourcesJson = SaveGame.GetString("humanResources");
        // Serializing a null object produces the text "null", so that string is handled like a
        // missing key and also gives a fresh HumanResourcesData.
        humanResourcesData = humanResourcesJson == null || humanResourcesJson == "null" ? new HumanResourcesData() : JsonConvert.DeserializeObject<HumanResourcesData>(humanResourcesJson);

        var productionJson = SaveGame.GetString("production");
        productionData = productionJson == null ? new ProductionData() : JsonConvert.DeserializeObject<ProductionData>(productionJson);

        var parkingJson = SaveGame.GetString("parking");
        parkingData = parkingJson == null ? new ParkingData() : JsonConvert.DeserializeObject<ParkingData>(parkingJson);

        var carSeller = SaveGame.GetString("carSeller");
        carSellerData = carSeller == null ? new CarSellerData() : JsonConvert.DeserializeObject<CarSellerData>(carSeller);

        var subassembliesJson = SaveGame.GetString("subassemblies");
        subassembliesData = subassembliesJson == null ? new SubassembliesData() : JsonConvert.DeserializeObject<SubassembliesData>(subassembliesJson);

        var merchantJson = SaveGame.GetString("merchant");
        merchantData = merchantJson == null ? new MerchantData() : JsonConvert.DeserializeObject<MerchantData>(merchantJson);

        var dateTimeJson = SaveGame.GetString("dateTime");
        // Without a saved game time, the clock starts from local now.
        dateTime = (dateTimeJson != null) ? JsonConvert.DeserializeObject<DateTime>(dateTimeJson) : DateTime.Now;
        StartCoroutine(UpdateDateTime(0.5f));

        var dateTimeOfDaysAchievementJson = SaveGame.GetString("startOrCollectedOfDaysAchievementDateTime");
        startOrCollectedOfDaysAchievementDateTime = dateTimeOfDaysAchievementJson != null ? JsonConvert.DeserializeObject<DateTime>(dateTimeOfDaysAchievementJson) : DateTime.Now;

        var tutorialJson = SaveGame.GetString("tutorial");
        tutorialData = tutorialJson == null ? new TutorialData() : JsonConvert.DeserializeObject<TutorialData>(tutorialJson);

        var bankruptcyJson = SaveGame.GetString("bankruptcy");
        bankruptcyData = bankruptcyJson == null ? new BankruptcyData() : JsonConvert.DeserializeObject<BankruptcyData>(bankruptcyJson);

        var achievementsJson = SaveGame.GetString("achievements");
        achievementsData = achievementsJson == null ? new AchievementsData() : JsonConvert.DeserializeObject<AchievementsData>(achievementsJson);

        var companyChatJson = SaveGame.GetString("companyChat");
        companyChatData = companyChatJson == null ? default(CompanyChatData) : JsonConvert.DeserializeObject<CompanyChatData>(companyChatJson);

        var settingsJson = SaveGame.GetString("settings");
        settingsData = settingsJson == null ? new SettingsData() : JsonConvert.DeserializeObject<SettingsData>(settingsJson);

        var companyTasksJson = SaveGame.GetString("companyTasks");
        companyTasksData = companyTasksJson == null ? new CompanyTasksData() : JsonConvert.DeserializeObject<CompanyTasksData>(companyTasksJson);

        var leaveCompanyJson = SaveGame.GetString("leaveCompany");
        leaveCompanyData = leaveCompanyJson == null ? new LeaveCompanyData() : JsonConvert.DeserializeObject<LeaveCompanyData>(leaveCompanyJson);

        var countryJson = SaveGame.GetString("countriesNames");
        countriesNamesData = countryJson == null ? new CountriesNamesData() : JsonConvert.DeserializeObject<CountriesNamesData>(countryJson);

        var companyMembersJson = SaveGame.GetString("companyMembers");
        companyMembersData = companyMembersJson == null ? new CompanyMembersData() : JsonConvert.DeserializeObject<CompanyMembersData>(companyMembersJson);

        var takingOverCompanyJson = SaveGame.GetString("takingOverCompany");
        takingOverCompanyData = takingOverCompanyJson == null ? new TakingOverCompanyData() : JsonConvert.DeserializeObject<TakingOverCompanyData>(takingOverCompanyJson);

        var detectionOfCheatingJson = SaveGame.GetString("detectionOfCheating");
        detectionOfCheatingData = detectionOfCheatingJson == null ? new DetectionOfCheatingData() : JsonConvert.DeserializeObject<DetectionOfCheatingData>(detectionOfCheatingJson);

        var reportProblemJson = SaveGame.GetString("reportProblem");
        reportProblemData = reportProblemJson == null ? new ReportProblemData() : JsonConvert.DeserializeObject<ReportProblemData>(reportProblemJson);

        // Runs after the earned totals are read above, so their saved values feed the comparison.
        UpdateEarnedMoney();
        Fabric.Crashlytics.Crashlytics.SetUserName(nick);
    }

    /// <summary>
    /// Saves HumanResources.data, not the humanResourcesData field; the instance overload below
    /// writes the same key from a parameter.
    /// </summary>
    public static void SaveHumanResources()
    {
        SaveGame.SaveString("humanResources", JsonConvert.SerializeObject(HumanResources.data));
    }

    private void OnDisable()
    {
        EventManager.RemoveListener("saveGameLoadingCompleted", Load);
        EventManager.RemoveListener<string, string>("registered", OnRegistered);
    }

    /// <summary>
    /// Refuses and returns false when crystals are short; on success it plays the spend animation.
    /// </summary>
    public static bool SubtractCrystals(long amount)
    {
        if(!HasEnoughCrystals(amount)) return false;

        SetCrystals(Instance._crystals - amount, true);

        PaymentAnimation.Instance.Show(amount, Sprites.crystalsSprite, true);

        return true;
    }

    /// <summary>
    /// Shared by SetPrestige and AddPrestige: persist, refresh the top bar, count one prestige
    /// achievement step, report to the server.
    /// </summary>
    private static void OnPrestigeWasChanged()
    {
        SaveGame.SaveInt("prestige", Instance._prestige);
        TopBar.Instance.UpdatePrestige();

        Achievements.Instance.AddAmountToAchievement(1, AchievementType.Prestige);
        ApiManager.Instance.SavePlayersPrestige();
    }

    /// <summary>
    /// Negative amounts are passed straight through, lowering crystals with no sufficiency check.
    /// </summary>
    public static void AddCrystals(long amount)
    {
        SetCrystals(Instance._crystals + amount, true);

        PaymentAnimation.Instance.Show(amount, Sprites.crystalsSprite, false);

        Achievements.Instance.AddAmountToAchievement(amount, AchievementType.Crystals);
    }

    public static void AddMoney(long amount)
    {
        AddMoney(Convert.ToUInt64(amount));
    }

    public void SaveHumanResources(HumanResourcesData HumanResourcesData)
    {
        SaveGame.SaveString("humanResources", JsonConvert.SerializeObject(HumanResourcesData));
    }

    public void SaveCarSeller(CarSellerData carSeller)
    {
        SaveGame.SaveString("carSeller", JsonConvert.SerializeObject(carSeller));
    }

    /// <summary>
    /// Unlike money and crystals, the fans event carries the new value as an argument, and the top
    /// bar is always refreshed.
    /// </summary>
    public static void SetFans(long amount)
    {
        Instance._fans = amount;

        EventManager.TriggerEvent("fansAmountChanged", Instance._fans);

        SaveGame.SaveLong("fans", Instance._fans);

        TopBar.Instance.UpdateFans();
        ApiManager.Instance.SavePlayersFans();
    }

    /// <summary>
    /// Inclusive comparison: holding exactly the required amount is enough.
    /// </summary>
    private static bool HasEnough(ulong value, ulong required)
    {
        return value >= required;
    }

    private static bool HasEnough(long value, long required)
    {
        return value >= required;
    }

    public void SaveMerchant(MerchantData merchantData)
    {
        SaveGame.SaveString("merchant", JsonConvert.SerializeObject(merchantData));
    }

    public static void SetCrystals(long amount, bool uiNeedsToBeUpdated = true)
    {
        Instance._crystals = amount;

        EventManager.TriggerEvent("crystalsAmountChanged");

        SaveGame.SaveLong("crystals", Instance._crystals);

        if(uiNeedsToBeUpdated)
        {
            TopBar.Instance.UpdateCrystals();
        }

        ApiManager.Instance.SavePlayersCrystals();
    }

    /// <summary>
    /// Waits one second, then asks the server for the company of the current nick. The callback's
    /// result is re-serialized with Formatting.None and parsed as PlayerJSON; company_name then
    /// replaces the company field and is saved.
    /// </summary>
    public IEnumerator TryToLoadCompanyNameFromServer()
    {
        yield return new WaitForSeconds(1);

        ApiManager.Instance.GetPlayersCompany(nick, (result) =>
        {
            PlayerJSON playerJSON = JsonConvert.DeserializeObject<PlayerJSON>(result.ToString(Formatting.None));

            company = playerJSON.company_name;
            SaveGame.SaveString("company", company);
        });
    }

    /// <summary>
    /// Deleting these keys makes the next Load build fresh objects for tasks, production,
    /// storehouse, era, staff, parking, seller and subassemblies. The in-memory fields are not
    /// reset here. Non-permanent bonuses are cleared, and the bankruptcy panel flag is cleared and
    /// saved, so the panel can show again.
    /// </summary>
    private void ResetFactory()
    {
        Bonuses.Instance.ResetNonPermanentBonuses();

        SaveGame.Instance.Remove("tasks");
        SaveGame.Instance.Remove("productionController");
        SaveGame.Instance.Remove("storehouse");
        SaveGame.Instance.Remove("era");
        SaveGame.Instance.Remove("humanResources");
        SaveGame.Instance.Remove("production");
        SaveGame.Instance.Remove("parking");
        SaveGame.Instance.Remove("carSeller");
        SaveGame.Instance.Remove("subassemblies");
        SaveGame.Instance.Remove("humanResources");
        bankruptcyData.panelWasShown = false;
        SaveBankruptcy(bankruptcyData);
        SaveGame.Instance.Remove("hasNegativeAmountOfMoney");
    }

    /// <summary>
    /// Bankruptcy is reported to the server only while the player belongs to a company. Money
    /// returns to startingMoney, current-prestige earnings and fans go to zero, and the saved
    /// prestige and factory keys are removed. The in-memory _prestige keeps its value until the
    /// next Load.
    /// </summary>
    public void OnBankruptcy()
    {
        if(Company.Instance.PlayerIsInCompany())
        {
            ApiManager.Instance.AddPlayerBankruptcy(null, null, null);
        }

        SetMoney(startingMoney, false);
        SetEarnedMoneyCurrentPrestige(0);
        SetFans(0);

        SaveGame.Instance.Remove("prestige");
        ResetFactory();
    }

    public void SaveReportProblem(ReportProblemData data)
    {
        SaveGame.SaveString("reportProblem", JsonConvert.SerializeObject(data));
    }

    public static void AddPrestige()
    {
        Instance._prestige++;
        OnPrestigeWasChanged();
    }

    /// <summary>
    /// Stores only the magnitude; the caller is responsible for setting the debt flag that gives
    /// the sign. SetMoney(-150) and SetMoney(150) store the same value.
    /// </summary>
    public static void SetMoney(long amount, bool uiNeedsToBeUpdated = true)
    {
        SetMoney(Convert.ToUInt64(Math.Abs(amount)), uiNeedsToBeUpdated);
    }

    public void SaveProductionController(ProductionControllerData data)
    {
        SaveGame.SaveString("productionController", JsonConvert.SerializeObject(data));
    }

    public void SaveMailbox(MailboxData data)
    {
        SaveGame.SaveString("mailbox", JsonConvert.SerializeObject(data));
    }

    public void SaveCompanyChat(CompanyChatData data)
    {
        SaveGame.SaveString("companyChat", JsonConvert.SerializeObject(data));
    }

    public void SaveProduction(ProductionData data)
    {
        SaveGame.SaveString("production", JsonConvert.SerializeObject(data));
    }

    public void SaveStorehouse(StorehouseData storehouseData)
    {
        SaveGame.SaveString("storehouse", JsonConvert.SerializeObject(storehouseData));
    }

    public static bool HasEnoughCrystals(long amount)
    {
        return HasEnough(Instance._crystals, amount);
    }

    public void SaveCompanyTasks(CompanyTasksData data)
    {
        SaveGame.SaveString("companyTasks", JsonConvert.SerializeObject(data));
    }

    public void SaveLeaveCompany(LeaveCompanyData data)
    {
        SaveGame.SaveString("leaveCompany", JsonConvert.SerializeObject(data));
    }

    public void SaveCompanyMembers(CompanyMembersData data)
    {
        SaveGame.SaveString("companyMembers", JsonConvert.SerializeObject(data));
    }

    public void SaveTakingOverCompany(TakingOverCompanyData data)
    {
        SaveGame.SaveString("takingOverCompany", JsonConvert.SerializeObject(data));
    }

    public void SaveSettings(SettingsData data)
    {
        SaveGame.SaveString("settings", JsonConvert.SerializeObject(data));
    }

    public void SaveCountry(CountriesNamesData data)
    {
        SaveGame.SaveString("countriesNames", JsonConvert.SerializeObject(data));
    }

    public int GetPrestige()
    {
        return _prestige;
    }

    public void SaveStartOrCollectedOfDaysAchievementDateTime()
    {
        SaveGame.SaveString("startOrCollectedOfDaysAchievementDateTime", JsonConvert.SerializeObject(startOrCollectedOfDaysAchievementDateTime));
    }

    public void SaveDailyLogin(DailyLoginData dailyLoginData)
    {
        SaveGame.SaveString("dailyLogin", JsonConvert.SerializeObject(dailyLoginData));
    }

    public void SaveSubassemblies(SubassembliesData subassembliesData)
    {
        SaveGame.SaveString("subassemblies", JsonConvert.SerializeObject(subassembliesData));
    }

    public static void SubtractMoney(int amount)
    {
        SubtractMoney(Convert.ToUInt64(amount));
    }

    public void SaveBonuses(BonusesData bonusesData)
    {
        SaveGame.SaveString("bonuses", JsonConvert.SerializeObject(bonusesData));
    }

    /// <summary>
    /// For a stand with no saved entry, a new StandData carrying the default state for that index
    /// is returned without being stored.
    /// </summary>
    public StandData GetStandData(int standIndex)
    {
        if(productionControllerData.stands.ContainsKey(standIndex))
        {
            return productionControllerData.stands[standIndex];
        }
        else
        {
            return new StandData
            {
                state = ProductionController.Instance.GetDefaultStandState(standIndex)
            };
        }
    }

    /// <summary>
    /// Writes into ProductionController.Instance.data rather than the productionControllerData
    /// field, then saves that whole object under the productionController key.
    /// </summary>
    public void SaveStand(int index, StandData standData)
    {
        if(ProductionController.Instance.data.stands.ContainsKey(index))
        {
            ProductionController.Instance.data.stands[index] = standData;
        }
        else
        {
            ProductionController.Instance.data.stands.Add(index, standData);
        }

        SaveGame.SaveString("productionController", JsonConvert.SerializeObject(ProductionController.Instance.data));
    }

    public void SaveEra(EraData eraData)
    {
        SaveGame.SaveString("era", JsonConvert.SerializeObject(eraData));
    }

    public void SaveBankruptcy(BankruptcyData bankruptcyData)
    {
        SaveGame.SaveString("bankruptcy", JsonConvert.SerializeObject(bankruptcyData));
    }

    /// <summary>
    /// Saves the given value under the same key that the private overload uses for the dateTime
    /// field.
    /// </summary>
    public void SaveDateTime(DateTime dateTime)
    {
        SaveGame.SaveString("dateTime", JsonConvert.SerializeObject(dateTime));
    }

    private void SaveDateTime()
    {
        SaveGame.SaveString("dateTime", JsonConvert.SerializeObject(dateTime));
    }

    /// <summary>
    /// Coroutine that credits money after a real-time delay; the caller has to run it with
    /// StartCoroutine.
    /// </summary>
    public static IEnumerator AddMoney(float seconds, long amount)
    {
        yield return new WaitForSeconds(seconds);
        AddMoney(amount);
    }

    /// <summary>
    /// Yielding null defers the spend by one frame; the bool result of SubtractCrystals is dropped.
    /// </summary>
    public static IEnumerator SubtractCrystalsInNextFrame(long amount)
    {
        yield return null;
        SubtractCrystals(amount);
    }

    public void SaveTasks(TasksData tasksData)
    {
        SaveGame.SaveString("tasks", JsonConvert.SerializeObject(tasksData));
    }

    /// <summary>
    /// Adds to the existing percentage rather than replacing it, so each prestige's grant stacks: 5
    /// then 3 gives 8.
    /// </summary>
    private void AddPercentOfIncreasePriceOfCars(float newPercentOfIncreasePriceOfCars)
    {
        _percentOfIncreasePriceOfCars = _percentOfIncreasePriceOfCars + newPercentOfIncreasePriceOfCars;
        SaveGame.SaveFloat("percentOfIncreasePriceOfCars", _percentOfIncreasePriceOfCars);
    }

    public void SaveTutorial(TutorialData tutorialData)
    {
        SaveGame.SaveString("tutorial", JsonConvert.SerializeObject(tutorialData));
    }

    public void SaveParking(ParkingData parkingData)
    {
        SaveGame.SaveString("parking", JsonConvert.SerializeObject(parkingData));
    }
}
