/*
 * Migrates a player's progress from flat PlayerPrefs keys into the structured save system.
 * LoadOldData copies scalar values through SaveGame with commitNow false, then calls one loader
 * per area (bonuses, mailbox, daily login, tasks, tutorial, achievements, settings, file data,
 * production, workers); each loader builds a data object and hands it to a Player.Instance Save
 * method. Only after every loader and the AfterLoad callback have run does ForceInstantCommit
 * write everything at once. LoadDataFromFile fills the shared static dataFromFile, whose gameTime
 * LoadProduction and GetWorker use afterwards, so that order must stay. Old dates are int64
 * strings decoded with DateTime.FromBinary.
 */
using Assets.Scripts.Production_line;
using Assets.Scripts.Production_line.OfflineIncome;
using Fabric.Crashlytics;
using I2.Loc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

public class ImportData {
    /// <summary>
    /// PlayerPrefs key of the old nickname; its presence and non-empty value is what marks old data
    /// as present.
    /// </summary>
    public const string nick = "Nick";
    /// <summary>
    /// Old saves stored booleans as strings; only this exact value counts as true and any other
    /// string, including a missing key's empty string, counts as false.
    /// </summary>
    private const string oldDataBoolTrue = "tak";

    /// <summary>
    /// True only when the nickname key exists and holds a non-empty string, so an empty nickname is
    /// treated as no old data.
    /// </summary>
    public static bool IsOldDataAvailable() {
        return PlayerPrefs.HasKey(nick) && !string.IsNullOrEmpty(PlayerPrefs.GetString(nick));
    }

    /// <summary>
    /// Every write here uses commitNow false so nothing persists until ForceInstantCommit at the
    /// end; a Convert or Parse failure outside the loaders' try blocks throws out before AfterLoad
    /// and the commit run.
    /// </summary>
    public static void LoadOldData(UnityAction AfterLoad) {
        //
        // Load old data, which is stored in PlayerPrefs.
        //

        //
        // Player nickname.
        // 

        SaveGame.SaveString(
            nameof(nick),
            PlayerPrefs.GetString(nick),
            commitNow: false
        );
        // Also stores the nickname in PlayerPrefs under SaveGame.ON_NICK_WAS_SAVED.
        PlayerPrefs.SetString(SaveGame.ON_NICK_WAS_SAVED, PlayerPrefs.GetString(nick));

        //
        // Country.
        //

        if (PlayerPrefs.HasKey("kraj")) {
            // The old key is only copied when present; otherwise the new save keeps whatever
            // default it has.
            SaveGame.SaveString(
                nameof(PlayerData.countryCode),
                PlayerPrefs.GetString("kraj"),
                commitNow: false
            );
        }

        //
        // Company name.
        //

        if (PlayerPrefs.HasKey("Spolka")) {
            SaveGame.SaveString(nameof(PlayerData.company),
                PlayerPrefs.GetString("Spolka"),
                commitNow: false
            );
        }

        //
        // Coins. In addition, we take into account the fact that the player might not
        // have collected the subassemblies earnings yet. Therefore, we add them to the
        // amount of money there currently is and to the amount of money earned overall.
        //

        ulong subassembliesEarnings = 0;
        // Old values were stored as strings, so they are parsed with Convert.ToUInt64 rather than
        // read with GetInt.
        if (PlayerPrefs.HasKey("subassembliesEarnings")) {
            subassembliesEarnings = Convert.ToUInt64(PlayerPrefs.GetString("subassembliesEarnings"));
        }
        if (PlayerPrefs.HasKey("Monety")) {
            // The uncollected earnings are added to all three totals, e.g. 1000 coins plus 250
            // pending gives 1250 money and adds 250 to both earned totals as well.
            SaveGame.SaveUlong(nameof(PlayerData.money),
                Convert.ToUInt64(PlayerPrefs.GetString("Monety")) + subassembliesEarnings,
                commitNow: false
            );
        }
        if (PlayerPrefs.HasKey("TotalCoins")) {
            SaveGame.SaveUlong(nameof(PlayerData.earnedMoney),
                Convert.ToUInt64(PlayerPrefs.GetString("TotalCoins")) + subassembliesEarnings,
                commitNow: false
            );
        }
        if (PlayerPrefs.HasKey("totalCoinsCurrentPrestige")) {
            SaveGame.SaveUlong(nameof(PlayerData.earnedMoneyCurrentPrestige),
                Convert.ToUInt64(PlayerPrefs.GetString("totalCoinsCurrentPrestige")) + subassembliesEarnings,
                commitNow: false
            );
        }

        //
        // Crystals.
        //

        if (PlayerPrefs.HasKey("WalutaString")) {
            // Crystals and fans are signed, so they go through ToInt64 and SaveLong unlike the
            // unsigned coin values.
            SaveGame.SaveLong(nameof(PlayerData.crystals),
                Convert.ToInt64(PlayerPrefs.GetString("WalutaString")),
                commitNow: false
            );
        }

        //
        // Fans.
        //

        if (PlayerPrefs.HasKey("FaniString")) {
            SaveGame.SaveLong(nameof(PlayerData.fans),
                Convert.ToInt64(PlayerPrefs.GetString("FaniString")),
                commitNow: false
            );
        }

        //
        // Prestige.
        //

        if (PlayerPrefs.HasKey("PrestigeLevel")) {
            // Prestige level was stored as an int in the old data, so it is read directly without
            // string parsing.
            SaveGame.SaveInt(nameof(Parameters.prestige),
                PlayerPrefs.GetInt("PrestigeLevel"),
                commitNow: false
            );
        }

        //
        // Increase of car value percentages.
        //

        if (PlayerPrefs.HasKey("wzrostWartosciPojazdow")) {
            // The old value is a space-separated list of percentages; RemoveEmptyEntries skips
            // doubled or trailing spaces.
            string[] increaseOfCarValueArray = PlayerPrefs.GetString("wzrostWartosciPojazdow").Split(
                new[] { ' ' },
                StringSplitOptions.RemoveEmptyEntries);
            // The percentages are summed into one value, e.g. "5 10 15" becomes 30.
            float totalIncreaseOfCarValue = 0.0f;
            foreach (var increaseOfCarValueStr in increaseOfCarValueArray) {
                totalIncreaseOfCarValue += float.Parse(increaseOfCarValueStr);
            }
            SaveGame.SaveFloat(nameof(Constants.percentOfIncreasePriceOfCars), totalIncreaseOfCarValue, commitNow: false);
        }

        //
        // Parking.
        //

        if (PlayerPrefs.HasKey("parking")) {
            // The old parking entry is a JSON string deserialized straight into ParkingData.
            Player.Instance.SaveParking(JsonConvert.DeserializeObject<ParkingData>(PlayerPrefs.GetString("parking")));
        }

        // Loaders run in this order; LoadDataFromFile must precede LoadProduction and
        // LoadHumanResources because both read dataFromFile.gameTime.
        LoadBonuses();
        LoadMailbox();
        LoadDailyLogin();
        LoadTasks();
        LoadTutorial();
        LoadAchievements();
        LoadSettings();
        LoadDataFromFile();
        LoadProduction();
        LoadHumanResources();

        // The callback runs before the commit, so it still sees uncommitted values.
        AfterLoad();
        // Writes all values queued with commitNow false in a single commit.
        SaveGame.Instance.ForceInstantCommit();
    }

    /// <summary>
    /// Builds BonusesData from old per-bonus level keys and timed earnings-bonus end dates, and
    /// saves it through Player.Instance.
    /// </summary>
    private static void LoadBonuses() {
        BonusesData bonusesData = new BonusesData();
        // Starts at the current time so an empty bonus set means the earnings bonus has already
        // finished.
        bonusesData.timeWhenBonusToEarningsWillFinish = DateTime.UtcNow;

        //
        // Load bonuses.
        //

        Dictionary<string, string> newBonuses_oldBonuses = new Dictionary<string, string> {
            { "Siła kliknięć gracza - do prestiżu", "Siła tapnięć gracza" },
            { "Siła kliknięć gracza - permanentnie", "Siła tapnięć gracza permanentna" },
            { "Zwiększenie jakości stanowisk - do prestiżu", "Ulepszenie stanowisk" },
            { "Zwiększenie jakości stanowisk - permanentnie", "Ulepszenie stanowisk permanentne" },
            { "Ulepszenie magazynu - do prestiżu", "Ulepszenie magazynu" },
            { "Ulepszenie magazynu - permanentnie", "Ulepszenie magazynu permanentne" },
            { "Szybsza sprzedaż samochodów - do prestiżu", "Szybsza sprzedaż" },
            { "Szybsza sprzedaż samochodów - permanentnie", "Szybsza sprzedaż permanentnie" },
            { "Zmniejszenie ceny surowców - do prestiżu", "Zmniejszenie ceny surowców" },
            { "Zmniejszenie ceny surowców - permanentnie", "Zmniejszenie ceny surowców permanentnie" },
            { "Więcej fanów z zadań - do prestiżu", "Więcej fanów z zadań" },
            { "Więcej fanów z zadań - permanentnie", "Więcej fanów z zadań permanentnie" },
            { "Zmniejsz czas budowy - do prestiżu", "Zmniejsz czas budowy" },
            { "Zmniejsz czas budowy - permanentnie", "Zmniejsz czas budowy permanentnie" },
        };

        // Maps each new bonus name (key) to its old PlayerPrefs name (value); only bonuses the
        // player actually had are added with their stored level.
        foreach (var bonus in newBonuses_oldBonuses) {
            if (PlayerPrefs.HasKey(bonus.Value)) {
                bonusesData.bonusesWithLevels.Add(bonus.Key, PlayerPrefs.GetInt(bonus.Value));
            }
        }

        //
        // Load timed bonuses.
        // 

        List<string> timedBonuses = new List<string> { "Bonus do zarobków na 4h", "Bonus do zarobków na 8h", "Bonus do zarobków na 12h" };
        // The three old timed bonuses lasted 4, 8 and 12 hours, so their end-date keys end in 4, 8
        // and 12.
        const int originalBonusTime = 4;
        for (int i = 0; i < timedBonuses.Count; i++) {
            // For i = 0, 1, 2 this gives the suffixes 4, 8 and 12.
            string key = "dataZakonczeniaProfit" + (originalBonusTime * (i + 1));
            try {
                if (PlayerPrefs.HasKey(key)) {
                    // The 4h and 8h bonuses are copied as they are; the 12h bonus has no entry of
                    // its own and is folded into the 8h entry.
                    if (i < timedBonuses.Count - 1) {
                        bonusesData.bonusesWithEndDate.Add(timedBonuses[i], StringToDateTime(PlayerPrefs.GetString(key)));
                    } else if (bonusesData.bonusesWithEndDate.ContainsKey(timedBonuses[i - 1])) {
                        // Remaining 12h time is added on top of the 8h end date, e.g. 8h ending in
                        // 3 hours plus 12h ending in 5 hours gives an 8h entry ending in 8 hours.
                        double remainingHours = (StringToDateTime(PlayerPrefs.GetString(key)) - DateTime.UtcNow).TotalHours;
                        bonusesData.bonusesWithEndDate[timedBonuses[i - 1]] = bonusesData.bonusesWithEndDate[timedBonuses[i - 1]].AddHours(remainingHours);
                    } else {
                        // Without an 8h entry the 12h end date is stored under the 8h name.
                        bonusesData.bonusesWithEndDate.Add(timedBonuses[i - 1], StringToDateTime(PlayerPrefs.GetString(key)));
                    }
                }
            } catch (Exception e) {
                // A bad date only skips that one bonus; the loop continues with the next key.
                Crashlytics.RecordCustomException(e.Message, "Could not parse: " + PlayerPrefs.GetString(key), e.StackTrace);
            }
        }

        // The finish time is now plus the remaining hours of every timed bonus, e.g. two bonuses
        // with 2 and 5 hours left give now + 7 hours; expired ones subtract hours.
        bonusesData.timeWhenBonusToEarningsWillFinish = DateTime.UtcNow;
        foreach (var bonus in bonusesData.bonusesWithEndDate) {
            bonusesData.timeWhenBonusToEarningsWillFinish = bonusesData.timeWhenBonusToEarningsWillFinish.AddHours((bonus.Value - DateTime.UtcNow).TotalHours);
        }

        // A separate plain earnings bonus, if present, replaces the summed finish time computed
        // above.
        const string dataZakonczeniaBonusDoZarobkow = "dataZakonczeniaBonusDoZarobkow";
        const string BonusToEarningsName = "Bonus do zarobków";
        try {
            if (PlayerPrefs.HasKey(dataZakonczeniaBonusDoZarobkow)) {
                bonusesData.bonusesWithEndDate.Add(BonusToEarningsName, StringToDateTime(PlayerPrefs.GetString(dataZakonczeniaBonusDoZarobkow)));
                // The finish time becomes the last value in the dictionary's value list.
                bonusesData.timeWhenBonusToEarningsWillFinish = bonusesData.bonusesWithEndDate.Values.ToList().Last();
            }
        } catch (Exception e) {
            Crashlytics.RecordCustomException(e.Message, "Could not parse: " + PlayerPrefs.GetString(dataZakonczeniaBonusDoZarobkow), e.StackTrace);
        }

        // Saved even when no bonus keys existed, leaving empty collections and a finish time of
        // now.
        Player.Instance.SaveBonuses(bonusesData);
    }

    /// <summary>
    /// Collects unread old mail into MailboxData; mail numbers start at 1 and reading stops at the
    /// first number without a message key.
    /// </summary>
    private static void LoadMailbox() {
        MailboxData mailboxData = new MailboxData();

        const string wasReadKey = "przeczytana";

        for (int i = 1; PlayerPrefs.HasKey("Poczta " + i + " wiadomosc"); i++) {
            string keyStart = "Poczta " + i + " ";

            try {
                // Mail marked as read is dropped; everything else is kept.
                if (PlayerPrefs.GetString(keyStart + wasReadKey) != oldDataBoolTrue) {
                    Mail mail = new Mail(PlayerPrefs.GetString(keyStart + "wiadomosc"), StringToDateTime((PlayerPrefs.GetString(keyStart + "data"))));
                    mailboxData.messages.Add(mail);
                }
            } catch (Exception e) {
                // A mail with a bad date is skipped but later mails are still read.
                Crashlytics.RecordCustomException(e.Message, "Could not parse: " + PlayerPrefs.GetString(keyStart + "data"), e.StackTrace);
            }
        }

        // Reverses the order in which the mails were read, so the highest-numbered mail comes
        // first.
        mailboxData.messages.Reverse();

        Player.Instance.SaveMailbox(mailboxData);
    }

    /// <summary>
    /// True when the time lies in the 24 hours ending at the evening cut-off: after the previous
    /// evening and up to and including this one.
    /// </summary>
    private static bool RewardWasCollectedToday(DateTime dateTime) {
        DateTime evening = PeriodOfTime.GetEveningDateTime();
        return evening.AddDays(-1) < dateTime && dateTime <= evening;
    }

    /// <summary>
    /// Rebuilds the six-reward daily login streak from the old list of collection dates.
    /// </summary>
    private static void LoadDailyLogin() {
        const string datyOdebranNagrody = "datyOdebranNagrody";

        if (PlayerPrefs.HasKey(datyOdebranNagrody)) {
            DailyLoginData dailyLoginData = new DailyLoginData();
            int numberOfAvailableRewards = 6;
            dailyLoginData.rewards = new DailyLoginReward[numberOfAvailableRewards];
            for (int i = 0; i < numberOfAvailableRewards; i++) {
                dailyLoginData.rewards[i] = new DailyLoginReward();
            }
            // Prices are assigned to freshly created rewards before any state is set.
            DailyLogin.SetPrices(dailyLoginData.rewards);

            List<DateTime> collectedRewards = new List<DateTime>();
            string[] rewardsArray = PlayerPrefs.GetString(datyOdebranNagrody).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string dateTimeStr in rewardsArray) {
                try {
                    collectedRewards.Add(StringToDateTime(dateTimeStr));
                } catch (Exception e) {
                    Crashlytics.RecordCustomException(e.Message, "Could not parse: " + dateTimeStr, e.StackTrace);
                    // Parsing stops at the first bad date, so only the dates before it count as
                    // collected.
                    break;
                }
            }

            // With all six collected or none, nothing is saved and the new save keeps its default
            // streak.
            if (collectedRewards.Count == numberOfAvailableRewards || collectedRewards.Count == 0) {
                return;
            }

            for (int i = 0; i < numberOfAvailableRewards; i++) {
                if (i == 0) {
                    // The first collection date sets the schedule: reward 0 becomes available two
                    // days before that date's evening, and each later reward one day after the
                    // previous one.
                    dailyLoginData.rewards[i].nearestTimeWhenPlayerCanCollectReward = PeriodOfTime.GetEveningDateTime(collectedRewards[i]).AddDays(-2);
                } else {
                    dailyLoginData.rewards[i].nearestTimeWhenPlayerCanCollectReward = dailyLoginData.rewards[i - 1].nearestTimeWhenPlayerCanCollectReward.AddDays(1);
                }

                // The first N rewards, where N is the number of parsed dates, are Collected; the
                // rest are CanCollect or CantCollectYet depending on their time compared with now.
                if (i < collectedRewards.Count) {
                    dailyLoginData.rewards[i].state = RewardState.Collected;
                } else if (dailyLoginData.rewards[i].CanCollect()) {
                    dailyLoginData.rewards[i].state = RewardState.CanCollect;
                } else {
                    dailyLoginData.rewards[i].state = RewardState.CantCollectYet;
                }
            }

            Player.Instance.SaveDailyLogin(dailyLoginData);
        }
    }

    /// <summary>
    /// Rebuilds the task list, the accepted task and the task timers; the whole method is one try
    /// block, so any parse error drops all task data and only logs it.
    /// </summary>
    private static void LoadTasks() {
        TasksData tasksData;
        tasksData = new TasksData();

        const string tasksKey = "Zadania";
        const string acceptedTaskKey = "przyjeteZadanie";

        const string timeWhenNewTasksWillBeAvailableKey = "czasWyswietleniaNastepnychZadan";
        const string timeWhenTasksWereCreatedKey = "ostatnieNoweZadania";
        const string numberOfCarsBuiltKey = "iloscWyprodukowanychSamochodow";
        const string timeWhenTasksWillEndKey = "dataKoncaZadania";

        try {
            if (PlayerPrefs.HasKey(tasksKey)) {
                tasksData.tasksToSelectFrom = new List<Task>();

                string tasks = PlayerPrefs.GetString(tasksKey);
                string[] tasksArray = tasks.Split(
                    new[] { ' ' },
                    StringSplitOptions.RemoveEmptyEntries);

                // GetInt returns 0 for a missing key, so idOfSelectedTask is 0 when no task was
                // accepted.
                bool hasSelectedTask = PlayerPrefs.HasKey(acceptedTaskKey);

                int idOfSelectedTask = PlayerPrefs.GetInt(acceptedTaskKey);
                foreach (string taskStr in tasksArray) {
                    // Each id in the space-separated list is turned into a Task from its own old
                    // keys.
                    tasksData.tasksToSelectFrom.Add(GetTask(taskStr));

                    if (hasSelectedTask && (idOfSelectedTask.ToString() == taskStr)) {
                        tasksData.selectedTask = tasksData.tasksToSelectFrom.Last();
                        // The old data kept only the end time, so the start is that end minus the
                        // task duration in seconds, e.g. end 18:00 with a 7200-second task gives
                        // 16:00.
                        tasksData.selectedTask.startedAt =
                            StringToDateTime(PlayerPrefs.GetString(timeWhenTasksWillEndKey)).AddSeconds(-tasksData.selectedTask.time);
                    }
                }

                // An accepted id not found in the list is treated as no selected task.
                if (tasksData.selectedTask == null) {
                    hasSelectedTask = false;
                }

                if (PlayerPrefs.HasKey(timeWhenNewTasksWillBeAvailableKey)) {
                    tasksData.timeWhenNewTasksWillBeAvailable =
                        StringToDateTime(PlayerPrefs.GetString(timeWhenNewTasksWillBeAvailableKey));
                }

                // Player didn't manage to select a task before exit and can't select one for now.
                if ((idOfSelectedTask == 0) && PlayerPrefs.HasKey(timeWhenNewTasksWillBeAvailableKey)
                                            && DateTime.UtcNow < tasksData.timeWhenNewTasksWillBeAvailable) {
                    // Waiting applies only when nothing was accepted and the stored next-tasks
                    // time is still in the future.
                    tasksData.state = TasksState.WaitingForNewTask;
                }

                // Player managed to select a task before exit.
                else if (hasSelectedTask) {
                    tasksData.state = TasksState.Selected;
                }

                // Player hasn't selected a task before exit, but can select one now.
                else {
                    tasksData.state = TasksState.NotSelected;
                }

                if (PlayerPrefs.HasKey(timeWhenTasksWereCreatedKey)) {
                    tasksData.timeWhenTasksWereCreated = StringToDateTime(PlayerPrefs.GetString(timeWhenTasksWereCreatedKey));
                }

                // A missing key leaves the car count at 0.
                tasksData.numberOfCarsBuilt = PlayerPrefs.GetInt(numberOfCarsBuiltKey);

                Player.Instance.SaveTasks(tasksData);
            }
        } catch (Exception e) {
            // All three date strings are logged because the failing one is not known.
            Crashlytics.RecordCustomException(e.Message, "Could not parse: " + PlayerPrefs.GetString(timeWhenTasksWillEndKey) + ", " +
                                                        PlayerPrefs.GetString(timeWhenNewTasksWillBeAvailableKey) + " or " +
                                                        PlayerPrefs.GetString(timeWhenTasksWereCreatedKey), e.StackTrace);
        }
    }

    /// <summary>
    /// Marks which tutorial steps were already shown, based on old flags holding the true string.
    /// </summary>
    private static void LoadTutorial() {
        TutorialData tutorialData = new TutorialData();

        const int numberOfTutorialSteps = 15;
        const string tutorialKey = "Samouczek";
        const string tutorialStepDescriptionKey = "OpisZakladki";

        for (int i = 0; i < numberOfTutorialSteps; i++) {
            // Old step flags 0 to 14 map directly to TutorialStep values with the same number.
            TutorialStepShown(tutorialData, i, tutorialKey, (TutorialStep)i);
        }

        const int bonusesIndex = 5;
        const int numberOfTutorialStepDescriptions = 19;
        for (int i = numberOfTutorialSteps; i < numberOfTutorialStepDescriptions; i++) {
            // TutorialStep values 15 to 18 come from description flags 0 to 3.
            TutorialStepShown(tutorialData, i - numberOfTutorialSteps, tutorialStepDescriptionKey, (TutorialStep)i);
        }
        // Description flag 5 maps to the Bonuses step.
        TutorialStepShown(tutorialData, bonusesIndex, tutorialStepDescriptionKey, TutorialStep.Bonuses);

        const string skipKey = "pominSamouczek";
        tutorialData.skip = PlayerPrefs.GetString(skipKey) == oldDataBoolTrue;

        Player.Instance.SaveTutorial(tutorialData);
    }

    /// <summary>
    /// Fills the current achievement definitions with the levels and amounts kept under old keys
    /// named after each target.
    /// </summary>
    private static void LoadAchievements() {
        AchievementsData achievementsData = Achievements.GetAchievementsData();

        foreach (var achievement in achievementsData.achievements) {
            string levelKey = achievement.target;

            // Targets ending in "pracowników" were stored with "15" in place of "x", so the key has to be adjusted.
            if (levelKey.EndsWith("pracowników")) {
                levelKey = levelKey.Replace("x", "15");
            }

            // Targets ending in "produkcyjną" were stored with "linie" in place of "linię", so the key has to be adjusted.
            else if (levelKey.EndsWith("produkcyjną")) {
                levelKey = levelKey.Replace("linię", "linie");
            }

            // Old levels were stored from 1, so they are shifted to start at 0; a missing key
            // defaults to 1 and gives level 0.
            achievement.level = PlayerPrefs.GetInt(levelKey, 1) - 1;

            const string amountKeyEnding = "ilosc";
            // Amounts were stored as strings under the target key plus "ilosc"; a missing key
            // parses as 0.
            achievement.amount = Convert.ToInt64(PlayerPrefs.GetString(levelKey + amountKeyEnding, "0"));
        }

        Player.Instance.SaveAchievements(achievementsData);
    }

    /// <summary>
    /// Applies the old language at once and saves sound and music switches.
    /// </summary>
    private static void LoadSettings() {
        if (PlayerPrefs.HasKey("wybranyJezyk")) {
            // The language goes straight to LocalizationManager instead of through the save.
            LocalizationManager.CurrentLanguage = PlayerPrefs.GetString("wybranyJezyk");
        }

        SettingsData settingsData = new SettingsData();

        const string soundKey = "wylaczonyDzwiek";
        // A setting is turned off only when its old flag equals the true string; otherwise
        // SettingsData keeps its defaults.
        if (PlayerPrefs.HasKey(soundKey) && (PlayerPrefs.GetString(soundKey) == oldDataBoolTrue)) {
            settingsData.isSoundOn = false;
        }

        const string musicKey = "wylaczonaMuzyka";
        if (PlayerPrefs.HasKey(musicKey) && (PlayerPrefs.GetString(musicKey) == oldDataBoolTrue)) {
            settingsData.isMusicOn = false;
        }

        Player.Instance.SaveSettings(settingsData);
    }

    /// <summary>
    /// Shared between loaders; if the JSON key is missing it stays a fresh instance, and later
    /// loaders read its default gameTime.
    /// </summary>
    private static DataFromFile dataFromFile = new DataFromFile();
    private static void LoadDataFromFile() {
        const string dataFromFileKey = "dataFromFile";
        if (PlayerPrefs.HasKey(dataFromFileKey)) {
            // Replaces the shared instance so LoadProduction and GetWorker use the old saved game
            // time.
            dataFromFile = JsonConvert.DeserializeObject<DataFromFile>(PlayerPrefs.GetString(dataFromFileKey));

            Player.Instance.SaveDateTime(dataFromFile.gameTime);
            Player.Instance.SaveProductionController(dataFromFile.productionController);
            Player.Instance.SaveStorehouse(dataFromFile.storehouse);
            EraData eraData = new EraData();
            // The era is not stored in the old data, so it is derived from stands and storehouse.
            eraData.era = GetEra(dataFromFile);
            Player.Instance.SaveEra(eraData);
            Player.Instance.SaveMerchant(dataFromFile.merchant);
        }
    }

    /// <summary>
    /// A stand counts as built in every state except Hidden, Available and Building.
    /// </summary>
    private static bool WasStandBuilt(StandState standState) {
        return standState != StandState.Hidden && standState != StandState.Available && standState != StandState.Building;
    }

    /// <summary>
    /// Returns 0 while any stand is unbuilt; otherwise starts at 1 and climbs while the minimum
    /// stand level is at least 5·era−1 and the storehouse level at least 10·era−1, up to 5.
    /// </summary>
    public static int GetEra(DataFromFile data) {
        var notBuiltStands = data.productionController.stands.Values.Where(stand => !WasStandBuilt(stand.state));
        int era = notBuiltStands.Any() ? 0 : 1;

        const int minLevelOfStandForFirstEraFrom = 5;
        const int storehouseLevelForFirstEraFrom = 10;
        const int maxEra = 5;
        // Example: min stand level 9, storehouse 19: era 1 passes (9≥4, 19≥9), era 2 passes (9≥9,
        // 19≥19), era 3 fails (9<14), giving 3.
        while (era >= 1 && era < maxEra && GetMinStandUpgradeLevel(data) >= minLevelOfStandForFirstEraFrom * era - 1 &&
               data.storehouse.level >= storehouseLevelForFirstEraFrom * era - 1) {
            ++era;
        }
        return era;
    }

    private static int GetMinStandUpgradeLevel(DataFromFile data) {
        // With four or fewer stands the minimum level is 0, which keeps the era at 1.
        if (data.productionController.stands.Count <= 4) {
            return 0;
        }

        return data.productionController.stands.Min(stand => stand.Value.level);
    }

    /// <summary>
    /// Rebuilds car list, developed cars, research timers, car upgrade levels and the current car
    /// from old keys.
    /// </summary>
    private static void LoadProduction() {
        ProductionData productionData = new ProductionData();

        const string carIsDevelopedKey = "Odkryty";
        const string developmentOfCarEndKeyEnding = "-KoniecBadania";
        const string carValueLevelKeyEnding = "-Wartość samochodu poziom";
        const string carProjectDevelopmentLevelKeyEnding = "-Dopracowanie projektu poziom";
        const string carManufacturingTimeLevelKeyEnding = "-Czas budowy samochodu poziom";
        const string currentlyManufacturedCarKey = "Produkowany";
        List<string> carTypeKeys = new List<string> {
            "Compact",
            "Sedan",
            "Hatchback",
            "Minivan",
            "Coupe",
            "Kombi",
            "Kabriolet",
            "Suv",
            "Limuzyna",
            "Terenowy",
            "Van",
            "Auto dostawcze",
            "Ciężarówka",
            "Pick-up",
            "Duże coupe",
            "Wywrotka"
        };

        var i = 0;
        foreach (var carType_carTable in Car.CarTable) {
            // Every car in Car.CarTable gets an entry with status Developed and its position as
            // index; carTypeKeys below is matched to these entries by position.
            CarInformation carInformation = new CarInformation(carType_carTable.Key, CarStatus.Developed, carType_carTable.Value, i, false);
            productionData.cars.Add(carInformation);
            ++i;
        }

        i = 0;
        foreach (string carTypeKey in carTypeKeys) {
            string developmentOfCarEndKey = carTypeKey + developmentOfCarEndKeyEnding;

            // A car is developed when its key holds "Odkryty"; otherwise a pending research end
            // date, if present, is converted.
            if (PlayerPrefs.GetString(carTypeKey) == carIsDevelopedKey) {
                productionData.developedCars.Add(i);
            } else if (PlayerPrefs.HasKey(developmentOfCarEndKey)) {
                try {
                    const double changeDenominator = 4;
                    // The remaining research time is measured against the old game time and
                    // divided by 4, then applied from now, e.g. 8 hours left becomes 2 hours from
                    // now.
                    double changeInHours =
                        (StringToDateTime(PlayerPrefs.GetString(developmentOfCarEndKey)) - dataFromFile.gameTime).TotalHours / changeDenominator;
                    productionData.endOfDevelopment.Add(i, DateTime.UtcNow.AddHours(changeInHours));
                } catch (Exception e) {
                    Crashlytics.RecordCustomException(e.Message, "Could not parse: " + PlayerPrefs.GetString(developmentOfCarEndKey), e.StackTrace);
                }
            }

            // Old levels start at 1; subtracting 1 and clamping at 0 also makes missing keys (read
            // as 0) give level 0.
            productionData.cars[i].carValueLevel = Math.Max(0, PlayerPrefs.GetInt(carTypeKey + carValueLevelKeyEnding) - 1);
            productionData.cars[i].projectDevelopmentLevel = Math.Max(0, PlayerPrefs.GetInt(carTypeKey + carProjectDevelopmentLevelKeyEnding) - 1);
            productionData.cars[i].carConstructionTimeLevel = Math.Max(0, PlayerPrefs.GetInt(carTypeKey + carManufacturingTimeLevelKeyEnding) - 1);
            ++i;
        }
        // Defaults to the first car name when nothing was stored; a stored name not in carTypeKeys
        // yields -1.
        productionData.currentlyManufacturedCarId = carTypeKeys.IndexOf(PlayerPrefs.GetString(currentlyManufacturedCarKey, carTypeKeys[0]));

        Player.Instance.SaveProduction(productionData);
    }

    /// <summary>
    /// Rebuilds employed and unemployed workers and schedules the next worker offers.
    /// </summary>
    private static void LoadHumanResources() {
        HumanResourcesData humanResourcesData = new HumanResourcesData();

        const string employedWorkerKey = "Zatrudniony";

        const int numberOfStands = 3;
        List<string> nameOfStands = new List<string> {
            "Stanowisko - rama",
            "Stanowisko - zawieszenie",
            "Stanowisko - silnik",
            "Stanowisko - tapicerka",
            "Stanowisko - karoseria",
            "Konserwator"
        };

        // The loop value i is appended to each position name, giving keys such as "Zatrudniony
        // Konserwator 2" for values 0 to 2.
        for (int i = 0; i < numberOfStands; ++i) {
            foreach (string nameOfStand in nameOfStands) {
                string employedWorkerKeyOnStand = employedWorkerKey + " " + nameOfStand + " " + i;
                if (PlayerPrefs.HasKey(employedWorkerKeyOnStand)) {
                    humanResourcesData.employedWorkers.Add(GetWorker(PlayerPrefs.GetInt(employedWorkerKeyOnStand)));
                    // Imported employed workers are marked as already shown, so their flash
                    // animation is not played.
                    humanResourcesData.workersForWhomFlashAnimationWasShown.Add(humanResourcesData.employedWorkers.Last().id);
                }
            }
        }

        const string notEmployedWorkersKey = "Pracownicy";
        string notEmployedWorkers = PlayerPrefs.GetString(notEmployedWorkersKey);
        string[] notEmployedWorkersArray = notEmployedWorkers.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string workerId in notEmployedWorkersArray) {
            // Convert.ToInt32 throws on a non-numeric id, and nothing here catches it.
            humanResourcesData.notEmployedWorkers.Add(GetWorker(Convert.ToInt32(workerId)));
        }

        // New offers appear at 23:00 UTC today, or tomorrow if that time has passed, e.g. at 23:30
        // they move to 23:00 the next day.
        humanResourcesData.timeWhenNewWorkerOffersWillAppear =
            new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 23, 0, 0);

        if (DateTime.UtcNow > humanResourcesData.timeWhenNewWorkerOffersWillAppear) {
            humanResourcesData.timeWhenNewWorkerOffersWillAppear = humanResourcesData.timeWhenNewWorkerOffersWillAppear.AddDays(1);
        }

        Player.Instance.SaveHumanResources(humanResourcesData);
    }

    /// <summary>
    /// Parses one worker from a space-separated record: 0 name, 1 available training, 2 wages, 3–5
    /// perk, 7 stand, 8 shift, 9–10 dates, 11–13 characteristics, 14 energy, last token training
    /// flag.
    /// </summary>
    private static Worker GetWorker(int id) {
        Worker worker = new Worker();

        const string workerKey = "Pracownik";
        const string workerDataKey = "danePracownika";
        string workerData = PlayerPrefs.GetString(workerKey + " " + id + " " + workerDataKey);
        string[] workerArray = workerData.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        // Dots in the stored name stand for spaces.
        worker.name = workerArray[0].Replace(".", " ");
        worker.availableTraining = Convert.ToInt32(workerArray[1]);
        worker.wages = Convert.ToInt32(workerArray[2]);

        SetPerk(worker, workerArray);

        // Maximum characteristics are set after the perk and before the training checks that
        // compare against them.
        worker.SetMaxCharacteristics();

        worker.workInformation.standName = workerArray[7].Replace(".", " ").Replace("Stanowisko - ", string.Empty);
        worker.workInformation.shift = Convert.ToInt32(workerArray[8]);

        try {
            worker.dates.dateOfReceiptOfAvailableTraining = StringToDateTime(workerArray[9]);
        } catch (Exception e) {
            // An unreadable training date falls back to 24 hours after the old game time.
            worker.dates.dateOfReceiptOfAvailableTraining = dataFromFile.gameTime.AddHours(24);
            Crashlytics.RecordCustomException(e.Message, "Could not parse: " + workerArray[9], e.StackTrace);
        }
        try {
            worker.dates.dateOfReceiptOfSalary = StringToDateTime(workerArray[10]);
        } catch (Exception e) {
            // An unreadable salary date falls back to the old game time itself.
            worker.dates.dateOfReceiptOfSalary = dataFromFile.gameTime;
            Crashlytics.RecordCustomException(e.Message, "Could not parse: " + workerArray[10], e.StackTrace);
        }

        // Old characteristics used a scale five times larger; integer division truncates, e.g. 47
        // becomes 9.
        const int divider = 5;
        worker.characteristics.accuracy = Convert.ToInt32(workerArray[11]) / divider;
        worker.characteristics.speed = Convert.ToInt32(workerArray[12]) / divider;
        worker.characteristics.strength = Convert.ToInt32(workerArray[13]) / divider;

        worker.trainingInformation.trainingEffects.willAccuracyIncrease = worker.characteristics.accuracy < worker.characteristics.maxAccuracy;
        worker.trainingInformation.trainingEffects.willSpeedIncrease = worker.characteristics.speed < worker.characteristics.maxSpeed;
        worker.trainingInformation.trainingEffects.willStrengthIncrease = worker.characteristics.strength < worker.characteristics.maxStrength;
        // Wages rise with training for every perk except Loyalty.
        worker.trainingInformation.trainingEffects.willWagesIncrease = (worker.perk != Perks.Loyalty);

        // Energy is parsed with the invariant culture, so a dot is the decimal separator
        // regardless of device locale.
        worker.energy = float.Parse(workerArray[14], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
        worker.trains = (workerArray.Last() == oldDataBoolTrue);
        worker.trainingInformation.amountOfTrainingCompleted = PlayerPrefs.GetInt(workerKey + " Szkolenie " + id);

        // A worker who was mid-training gets that training finished at once: one more completed,
        // each characteristic below its max raised by one, and one available training used up but
        // never below zero.
        if (worker.trains) {
            worker.trainingInformation.amountOfTrainingCompleted++;
            if (worker.trainingInformation.trainingEffects.willAccuracyIncrease) {
                worker.characteristics.accuracy++;
            }
            if (worker.trainingInformation.trainingEffects.willSpeedIncrease) {
                worker.characteristics.speed++;
            }
            if (worker.trainingInformation.trainingEffects.willStrengthIncrease) {
                worker.characteristics.strength++;
            }
            worker.trains = false;

            if (worker.availableTraining > 0) {
                worker.availableTraining--;
            }
        }

        worker.id = id;
        return worker;
    }

    /// <summary>
    /// Maps old perk codes 1 to 7 to Perks values; any other code leaves the worker's default perk.
    /// </summary>
    private static void SetPerk(Worker worker, string[] workerArray) {
        switch (Convert.ToInt32(workerArray[3])) {
        case 1:
            worker.perk = Perks.Speed;
            break;
        case 2:
            worker.perk = Perks.SpeedAtOneShift;
            // The old shift was counted from 1 and is stored from 0 here.
            worker.perkSpeedAtOneShift.shift = Convert.ToInt32(workerArray[4]) - 1;
            worker.perkSpeedAtOneShift.percent = Convert.ToInt32(workerArray[5]);
            break;
        case 3:
            worker.perk = Perks.Strength;
            break;
        case 4:
            worker.perk = Perks.Accuracy;
            break;
        case 5:
            worker.perk = Perks.Loyalty;
            break;
        case 6:
            worker.perk = Perks.Outstanding;
            break;
        case 7:
            worker.perk = Perks.Retiree;
            break;
        }
    }

    /// <summary>
    /// Adds the step when the flag stored under key, a space and the index equals the true string.
    /// </summary>
    private static void TutorialStepShown(TutorialData tutorialData, int stepIndex, string key, TutorialStep tutorialStep) {
        if (PlayerPrefs.GetString(key + " " + stepIndex) == oldDataBoolTrue) {
            tutorialData.shownTutorials.Add(tutorialStep);
        }
    }

    /// <summary>
    /// Builds a Task from keys "Zadanie &lt;id&gt; " plus field names; missing keys read as 0.
    /// </summary>
    private static Task GetTask(string taskId) {
        string taskKey = "Zadanie " + taskId + " ";

        const string typeKeyEnding = "typ";
        int type = PlayerPrefs.GetInt(taskKey + typeKeyEnding);
        string typeName = GetCarName(type);
        const string numberOfCarsPartialKey = "iloscSamochodow";
        const string timePartialKey = "czas";
        const string moneyRewardPartialKey = "iloscPieniedzyNagroda";
        const string fansRewardPartialKey = "iloscFanowNagroda";
        const string crystalRewardPartialKey = "iloscKrysztalow";

        // Old task time was in hours, converted here to seconds, e.g. 1.5 becomes 5400.
        const float seconds_in_hour = 3600f;
        // Old fan rewards are multiplied by 10.
        const int fansMultiplier = 10;

        return new Task(
            type,
            typeName,
            PlayerPrefs.GetInt(taskKey + numberOfCarsPartialKey),
            PlayerPrefs.GetFloat(taskKey + timePartialKey) * seconds_in_hour,
            PlayerPrefs.GetInt(taskKey + moneyRewardPartialKey),
            PlayerPrefs.GetInt(taskKey + fansRewardPartialKey) * fansMultiplier,
            PlayerPrefs.GetInt(taskKey + crystalRewardPartialKey));
    }

    /// <summary>
    /// Returns the name of the carType-th entry of Car.CarTable, or null when the index is past the
    /// end.
    /// </summary>
    private static string GetCarName(int carType) {
        var j = 0;
        foreach (var carType_carTable in Car.CarTable) {
            if (j == carType) {
                // Puts a space before every capital letter except the first, e.g. "AbCd" becomes
                // "Ab Cd".
                return Regex.Replace(carType_carTable.Key.ToString(), "(?!^)([A-Z])", " $1");
            }
            ++j;
        }
        return null;
    }

    /// <summary>
    /// Old dates are int64 strings from DateTime.ToBinary; an empty or non-numeric string throws,
    /// which the callers catch and log.
    /// </summary>
    private static DateTime StringToDateTime(string dateTimeStr) {
        return DateTime.FromBinary(Convert.ToInt64(dateTimeStr));
    }

    /// <summary>
    /// Inverse of StringToDateTime; ToBinary keeps both ticks and DateTimeKind.
    /// </summary>
    private static string DateTimeToString(DateTime dateTime) {
        return dateTime.ToBinary().ToString();
    }
}
