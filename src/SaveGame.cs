using Fabric.Crashlytics;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps save values in memory and in PlayerPrefs under "savegame " + key, each stored as the
/// XOR-encrypted JSON of its string form. The key "savegame nick" marks that a save exists.
/// </summary>
public class SaveGame : Singleton<SaveGame> {
    public const string ON_NICK_WAS_SAVED = "Nick was saved";
    private const string TRYING_TO_ACCESS_VALUE_BEFORE_GAME_IS_LOADED = "Trying to access save game value before save game is loaded.";
    private const string ERROR_DESERIALIZING = "Error deserializing saved game.";
    private const string DIFFRENT_TYPES_ERROR = "The value type you're trying to get ({0}) differs from the one stored in the SaveGame ({1}).";
    private const string SAVE_GAME_FILENAME = "savegame";
    private const float MIN_TIME_BETWEEN_SUCCESSIVE_COMMITS_s = 0.5f;
    private const int COMMIT_INTERVAL_s = 5;

    private SaveGameData saveGameData = new SaveGameData();
    private bool gameLoaded;
    private bool saveInProgress;
    private TimeSpan timePlayed;
    private DateTime gameLoadingTime;
    private DateTime saveTime;
    private IEnumerator waitingToCommitCoroutine;

    /// <summary>
    /// Constructor
    /// </summary>
    protected SaveGame() { }   // Singlton

    
    /// <summary>
    /// Called by cloud save scripts
    /// </summary>
    /// <param name="encryptedString"></param>
    public void LoadSaveGameFromCloud(byte[] encryptedString) {
        // Order matters. The blob goes to the legacy key first. The split keys are then deleted so
        // entries absent from the cloud save do not survive. Finally the blob is split back into
        // keys. The in-memory dictionary is left empty.
        SaveEncryptedDataToPlayerPrefs(encryptedString);
        DeleteAllKeys();
        ImportDataFromSinglePlayerPrefs();
    }
    
    /// <summary>
    /// This coroutine waits for moment when commits save game data and reset flag
    /// </summary>
    /// <param name="delay"></param>
    /// <returns></returns>
    private IEnumerator WaitingToCommitCoroutine(float delay) {
        // Unity runs a coroutine up to its first yield inside StartCoroutine, so the flag is
        // already set when PrepareCommit returns.
        saveInProgress = true;
        yield return new WaitForSeconds(delay);
        Commit();
        saveInProgress = false;
    }

    /// <summary>
    /// Surrogates for serializing Unity objects
    /// </summary>
    /// <returns></returns>
    private static SurrogateSelector GetSurrogateSelector() {
        SurrogateSelector surrogateSelector = new SurrogateSelector();
        Vector3SerializationSurrogate v3ss = new Vector3SerializationSurrogate();
        Vector2SerializationSurrogate v2ss = new Vector2SerializationSurrogate();

        surrogateSelector.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), v3ss);
        surrogateSelector.AddSurrogate(typeof(Vector2), new StreamingContext(StreamingContextStates.All), v2ss);

        return surrogateSelector;
    }

    /// <summary>
    /// Binary formatter to serialize and deserialize save game
    /// </summary>
    private readonly BinaryFormatter binaryFormatter = new BinaryFormatter() { SurrogateSelector = GetSurrogateSelector() };

    /// <summary>
    /// Signal for receivers of injections and messages that the game is closing.
    /// </summary>
    private void OnApplicationQuit() {
        // Quit and pause write immediately, since a pending delayed commit may never run.
        ForceInstantCommit();
    }

    /// <summary>
    /// Returns game loaded flag
    /// </summary>
    /// <returns></returns>
    public static bool IsGameLoaded() {
        return Instance.gameLoaded;
    }

    /// <summary>
    /// Saves ulong.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void SaveUlong(string key, ulong value, bool commitNow = false) {
        Save(key, value, commitNow);
    }

    /// <summary>
    /// Returns data of save game encrypted by cryptography.cs
    /// </summary>
    /// <param name="sgData"></param>
    /// <returns></returns>
    public static byte[] PrepareEncryptedData(SaveGameData sgData = null) {
        // null means the live data. Vector2 and Vector3 values go through the surrogates from
        // GetSurrogateSelector.
        if (sgData == null) sgData = Instance.saveGameData;
        MemoryStream memoryStream = new MemoryStream();

        Instance.binaryFormatter.Serialize(memoryStream, sgData);
        byte[] data = memoryStream.ToArray();
        return Cryptography.Encrypt(data);
    }

    /// <summary>
    /// Gets TimeSpan.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static TimeSpan GetTimeSpan(string key, TimeSpan defaultValue = default(TimeSpan)) {
        return Get(key, defaultValue);
    }

    /// <summary>
    /// Gets float.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static float GetFloat(string key, float defaultValue = 0) {
        return Get<float>(key, defaultValue);
    }

    /// <summary>
    /// Gets Ulong.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static ulong GetUlong(string key, ulong defaultValue = 0) {
        return Get(key, defaultValue);
    }

    /// <summary>
    /// Gets string.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static string GetString(string key, string defaultValue = null) {
        return Get<string>(key, defaultValue);
    }

    /// <summary>
    /// Gets bool.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static bool GetBool(string key, bool defaultValue = false) {
        return Get<bool>(key, defaultValue);
    }

    /// <summary>
    /// Delete all player prefs and loads first game scene.
    /// All progress should be deleted.
    /// </summary>
    public static void ClearSavedGame() {
        // Deletes every PlayerPrefs entry, not only save keys, and resets the in-memory data
        // before reloading the scene.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Instance.saveGameData = new SaveGameData();

        SceneManager.LoadScene("Game");
        Singleton<Player>.Instance.Load();    //? Clean player stuff
    }

    /// <summary>
    /// Deletes all save game keys from player prefs
    /// </summary>
    private void DeleteAllKeys() {
        // Only keys named by SaveKeyName fields are removed; the legacy "savegame" blob and other
        // prefs stay.
        SaveKeyName saveKeyName = new SaveKeyName();

        foreach (FieldInfo field in SaveKeyName.GetAllFields())
            PlayerPrefs.DeleteKey("savegame " + Convert.ToString(field.GetValue(saveKeyName)));

        saveGameData.dictionary.Clear();
    }

    /// <summary>
    /// Saves string.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void SaveString(string key, string value, bool commitNow = false) {
        Save(key, value, commitNow);
    }

    /// <summary>
    /// Saves float.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void SaveFloat(string key, float value, bool commitNow = false) {
        Save(key, value, commitNow);
    }

    /// <summary>
    /// Saves TimeSpan.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void SaveTimeSpan(string key, TimeSpan value, bool commitNow = false) {
        Save(key, value, commitNow);
    }

    /// <summary>
    /// Signal for receivers of injections and messages that the application pauses.
    /// </summary>
    /// <param name="pause"></param>
    private void OnApplicationPause(bool pause) {
        if (pause)
            ForceInstantCommit();
    }

    /// <summary>
    /// Prepares commit - with various delay values
    /// </summary>
    private void PrepareCommit() {
        // No need to commit because we don't want to shorten the existing wait.
        if (saveInProgress)
            return;

        // Commits at most every 5 s, but never sooner than 0.5 s from now. Example: a last commit
        // 2 s ago gives a 3 s wait; 7 s ago gives 0.5 s. Duration() counts a clock set backwards
        // as elapsed time too.
        DateTime utcNow = Player.DateTimeUtcNow();
        double timeElapsed = (utcNow - saveTime).Duration().TotalSeconds;
        float commitDelay = COMMIT_INTERVAL_s - (float)timeElapsed;
        commitDelay = Math.Max(commitDelay, MIN_TIME_BETWEEN_SUCCESSIVE_COMMITS_s);
        waitingToCommitCoroutine = WaitingToCommitCoroutine(commitDelay);
        StartCoroutine(waitingToCommitCoroutine);
    }

    /// <summary>
    /// Should the old single-entry save game be split into separate keys?
    /// </summary>
    /// <returns></returns>
    private bool ShouldImportDataFromSinglePlayerPrefs() {
        return PlayerPrefs.HasKey(SAVE_GAME_FILENAME) && !PlayerPrefs.HasKey("savegame nick");
    }

    /// <summary>
    /// Load save game
    /// </summary>
    private void LoadGame() {
        // Import runs first so the split keys it writes are read below.
        if (ShouldImportDataFromSinglePlayerPrefs()) {
            ImportDataFromSinglePlayerPrefs();
        }

        if (SaveGameExists()) {
            saveGameData = GetSaveGameDataFromPlayerPrefs();
            if (saveGameData.dictionary == null) {
                saveGameData.dictionary = new Dictionary<string, object>();
                // Throws after installing an empty dictionary, so gameLoaded stays false and
                // saveGameLoadingCompleted is not raised.
                throw new Exception(ERROR_DESERIALIZING); //There was problem with deserializing.
            }

            gameLoaded = true;
            timePlayed = Get<TimeSpan>("timePlayed");
        }
        else {
            gameLoaded = false;

            // A nick recorded under ON_NICK_WAS_SAVED while no save is present is reported to
            // Crashlytics.
            if (PlayerPrefs.HasKey(ON_NICK_WAS_SAVED))
                Crashlytics.RecordCustomException("Nick was not read from memory.", PlayerPrefs.GetString(ON_NICK_WAS_SAVED, string.Empty), string.Empty);
        }

        // Time played is the stored total plus the time since this point. Example: 2 h stored and
        // loaded 10 min ago gives 2 h 10 min.
        gameLoadingTime = Player.DateTimeUtcNow();
        EventManager.TriggerEvent("saveGameLoadingCompleted");
    }

    /// <summary>
    /// Gets time played.
    /// </summary>
    /// <param name="utcNow"></param>
    /// <returns></returns>
    public static TimeSpan GetTimePlayed(DateTime utcNow = default(DateTime)) {
        // default(DateTime) stands for the current time.
        if (utcNow == default(DateTime))
            utcNow = Player.DateTimeUtcNow();
        TimeSpan activeTime = utcNow - Instance.gameLoadingTime;
        return Instance.timePlayed + activeTime;
    }

    /// <summary>
    /// Gets value.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static T Get<T>(string key, T defaultValue = default(T)) {
        try {
            // Unboxing needs the exact stored type: an int read as long fails and is rethrown with
            // both type names. A missing key returns defaultValue.
            return (T)Instance.saveGameData.dictionary[key];
        }
        catch (KeyNotFoundException) {
            return defaultValue;
        }
        catch (InvalidCastException) {
            Type typeOfDefault = typeof(T);
            Type stored = Instance.saveGameData.dictionary[key].GetType();
            throw new Exception(string.Format(DIFFRENT_TYPES_ERROR, typeOfDefault, stored));
        }
    }

    /// <summary>
    /// Seconds passed since the last save, measured by server time when available.
    /// </summary>
    /// <returns></returns>
    public int GetOfflineTime() {
        DateTime savedAt = Get<DateTime>("savedAt");
        if (savedAt == default(DateTime)) {
            return 0;
        }

        try {
            // Uses server time when known, else device UTC. The result is negative when the clock
            // is behind savedAt. Convert.ToInt32 rounds, and it throws past the int range, which
            // returns 0. Example: 1.5 days gives 129600.
            TimeSpan offline = (Singleton<ApiManager>.Instance.serverDateTime ?? DateTime.UtcNow) - savedAt;
            return Convert.ToInt32(offline.TotalSeconds);
        }
        catch {
            return 0;
        }
    }

    /// <summary>
    /// Gets save game data encrypted.
    /// </summary>
    /// <param name="encryptedString"></param>
    /// <returns></returns>
    public SaveGameData GetSaveGameData(string encryptedString) {
        // Reverses PrepareEncryptedData: Base64, then decrypt, then deserialize. Bad Base64 throws
        // FormatException.
        byte[] bytes = Convert.FromBase64String(encryptedString);

        byte[] data = Cryptography.Decrypt(bytes);
        MemoryStream memoryStream = new MemoryStream(data);
        return (SaveGameData)binaryFormatter.Deserialize(memoryStream);
    }

    /// <summary>
    /// Returns data of save game (= variables)
    /// </summary>
    /// <returns></returns>
    public SaveGameData GetSaveGameDataFromPlayerPrefs() {
        SaveGameData sgData = new SaveGameData();
        sgData.dictionary = new Dictionary<string, object>();

        SaveKeyName saveKeyName = new SaveKeyName();

        foreach (FieldInfo field in SaveKeyName.GetAllFields()) {
            string key = Convert.ToString(field.GetValue(saveKeyName));
            TryToAddDictionaryItem(sgData, key);
        }

        return sgData;
    }

    /// <summary>
    /// Imports data from single player prefs
    /// </summary>
    private void ImportDataFromSinglePlayerPrefs() {
        string dataFromPlayerPrefs = PlayerPrefs.GetString(SAVE_GAME_FILENAME);
        SaveGameData saveGameData = GetSaveGameData(dataFromPlayerPrefs);

        foreach (KeyValuePair<string, object> keyValue in saveGameData.dictionary) {
            // Values arrive typed from the blob but are stored as strings; TryToAddDictionaryItem
            // restores the types by key.
            PlayerPrefs.SetString("savegame " + keyValue.Key, XORCipher.Encrypt(JsonConvert.SerializeObject((keyValue.Value as IFormattable)?.ToString(null, CultureInfo.InvariantCulture) ?? keyValue.Value.ToString())));
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Saves int.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void SaveInt(string key, int value, bool commitNow = false) {
        Save(key, value, commitNow);
    }

    /// <summary>
    /// Tries to add or remove key from dictionary
    /// </summary>
    /// <param name="baseData"></param>
    /// <param name="key"></param>
    private void TryToAddDictionaryItem(SaveGameData baseData, string key) {
        var encryptedPPKey = "savegame " + key;
        var encryptedValue = PlayerPrefs.GetString(encryptedPPKey);
        var value = XORCipher.Decrypt(encryptedValue);

        // Keys with no stored value are skipped, so Get returns the caller's default for them.
        if (string.IsNullOrEmpty(value))
            return;

        // Types are restored by key name. Any key not listed here loads as a string, so reading it
        // with a numeric getter throws the type-mismatch exception.
        if (key.Equals("savedAt"))
            baseData.dictionary.Add(key, JsonConvert.DeserializeObject<DateTime>(value));
        else if (key.Equals("timePlayed"))
            baseData.dictionary.Add(key, JsonConvert.DeserializeObject<TimeSpan>(value));
        else if (key.Equals("money") || key.Equals("earnedMoney") || key.Equals("earnedMoneyCurrentPrestige"))
            baseData.dictionary.Add(key, JsonConvert.DeserializeObject<ulong>(value));
        else if (key.Equals("crystals") || key.Equals("fans"))
            baseData.dictionary.Add(key, JsonConvert.DeserializeObject<long>(value));
        else if (key.Equals("prestige"))
            baseData.dictionary.Add(key, JsonConvert.DeserializeObject<int>(value));
        else if (key.Equals("percentOfIncreasePriceOfCars") || key.Equals("kiteBonusTimeLeft") || key.Equals("roeBonusTimeLeft"))
            baseData.dictionary.Add(key, JsonConvert.DeserializeObject<float>(value));
        else if (key.Equals("hasNegativeAmountOfMoney"))
            baseData.dictionary.Add(key, JsonConvert.DeserializeObject<bool>(value));
        else {
            baseData.dictionary.Add(key, JsonConvert.DeserializeObject<string>(value));
        }
    }

    /// <summary>
    /// Writes time in player prefs.
    /// </summary>
    private void Commit() {
        // Only timePlayed and savedAt are written here. Other keys were set by UpdateKey, and
        // PlayerPrefs.Save flushes them all together. saveTime feeds the delay in PrepareCommit.
        DateTime now = Player.DateTimeUtcNow();
        saveTime = now;

        UpdateKey("timePlayed", GetTimePlayed(now));
        UpdateKey("savedAt", now);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Gets the name of the save game data.
    /// </summary>
    /// <returns>The save game data.</returns>
    public static string GetSaveGameData() {
        return Convert.ToBase64String(PrepareEncryptedData());
    }

    /// <summary>
    /// Saves bool.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void SaveBool(string key, bool value, bool commitNow = false) {
        Save(key, value, commitNow);
    }

    /// <summary>
    /// Writes encrypted string in playerprefs
    /// </summary>
    /// <param name="encryptedString"></param>
    private void SaveEncryptedDataToPlayerPrefs(byte[] encryptedString) {
        string base64String = Convert.ToBase64String(encryptedString);
        PlayerPrefs.SetString(SAVE_GAME_FILENAME, base64String);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Updates key.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <typeparam name="T"></typeparam>
    private static void UpdateKey<T>(string key, T value) {
        Instance.saveGameData.dictionary[key] = value;
        // The invariant culture keeps decimal points and dates independent of the device locale.
        // The value must not be null. Only memory and the pending PlayerPrefs entry change here;
        // disk is written at the next PlayerPrefs.Save.
        PlayerPrefs.SetString("savegame " + key, XORCipher.Encrypt(JsonConvert.SerializeObject((value as IFormattable)?.ToString(null, CultureInfo.InvariantCulture) ?? value.ToString())));
    }

    /// <summary>
    /// Saves all progress now (forces instant commit).
    /// </summary>
    public void ForceInstantCommit() {
        if (saveInProgress) {
            // The pending commit is stopped first so it does not write a second time after this
            // one.
            StopCoroutine(waitingToCommitCoroutine);
            saveInProgress = false;
        }
        Commit();
    }

    public void Remove(string key) {
        // Not committed here; the deletion reaches disk at the next PlayerPrefs.Save.
        saveGameData.dictionary.Remove(key);

        PlayerPrefs.DeleteKey("savegame " + key);
    }

    /// <summary>
    /// Saves long.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void SaveLong(string key, long value, bool commitNow = false) {
        Save(key, value, commitNow);
    }

    /// <summary>
    /// Gets long.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static long GetLong(string key, long defaultValue = 0) {
        return Get<long>(key, defaultValue);
    }

    /// <summary>
    /// Saves value.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <param name="commitNow"></param>
    /// <typeparam name="T"></typeparam>
    public static void Save<T>(string key, T value, bool commitNow = false) {
            // With commitNow the write happens at once; otherwise it joins the pending timed
            // commit.
            UpdateKey(key, value);

            if (commitNow)
                Instance.ForceInstantCommit();
            else
                Instance.PrepareCommit();
    }

    /// <summary>
    /// Start object
    /// </summary>
    private void Start() {
        LoadGame();
    }

    /// <summary>
    /// Is save game present?
    /// </summary>
    /// <returns></returns>
    private static bool SaveGameExists() {
        return PlayerPrefs.HasKey("savegame nick");
    }

    /// <summary>
    /// Gets int.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static int GetInt(string key, int defaultValue = 0) {
        return Get<int>(key, defaultValue);
    }

    /// <summary>
    /// Seconds from the last save to the end of the earnings bonus.
    /// </summary>
    /// <returns></returns>
    public int GetBonusToEarningsTime() {
        DateTime savedAt = Get<DateTime>("savedAt");
        if (savedAt == default(DateTime) || Singleton<Bonuses>.Instance.timeWhenBonusToEarningsWillFinish == default(DateTime))
            return 0;

        try {
            // Negative when the bonus ended before the last save; 0 when either time is unset.
            TimeSpan left = Singleton<Bonuses>.Instance.timeWhenBonusToEarningsWillFinish - savedAt;
            return Convert.ToInt32(left.TotalSeconds);
        }
        catch {
            return 0;
        }
    }
}
