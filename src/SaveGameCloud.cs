/*
 * Keeps the player's save in the Google Play Games cloud. Start activates the platform and, on
 * sign-in, reads the cloud file. The file's bytes are cached in data, and saveGameIsAvailable
 * records whether they hold a non-empty authToken. Save writes the current encrypted local save
 * and refreshes the same cache. Load merges chosen local values into the cached cloud save, hands
 * the result to SaveGame and reloads the Game scene. Both cloud paths go through
 * PrepareCloudOperation and chain asynchronous callbacks: open the file, then read or commit.
 */
using System;
using Newtonsoft.Json;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveGameCloud : Singleton<SaveGameCloud>
{
	// Whether there is a game available to load from Google Play Games cloud (has content).
	[HideInInspector]
	public bool saveGameIsAvailable;

	const string LogFormat = "Unable to save/load game to GooglePlayGames: {0}";

	const string fileName = "savegame.dat";
	/// <summary>
	/// Last cloud save bytes, set by a successful read or write; Load expects this to be filled
	/// first.
	/// </summary>
	byte[] data;

	protected SaveGameCloud () {} // singleton

	// Signs in to Google Play Games (silently after the first time) and looks for a save in the cloud
	void Start()
	{
		// Activate must run before PlayGamesPlatform.Instance is used for sign-in or saved games.
		PlayGamesPlatform.Activate();
		PlayGamesPlatform.Instance.Authenticate((bool success) =>
			{
				if (success)
					OnSignIn();
			});
	}

	/// <summary>
	/// Runs operation only when the user is signed in and the connection check succeeds; otherwise
	/// it logs a warning and does nothing. Exceptions thrown synchronously inside operation are
	/// logged rather than passed on.
	/// </summary>
	private static void PrepareCloudOperation(UnityEngine.Events.UnityAction operation)
	{
		if (!Social.localUser.authenticated) {
			Debug.LogWarning(String.Format(LogFormat, "not authenticated"));
			return;
		}

		InternetConnectionChecker.CheckConnection((bool connection) =>
			{
				if (!connection) {
					Debug.LogWarning(String.Format(LogFormat, "no connection to the Internet"));
					return;
				}

				try {
					operation();
				} catch (Exception ex) {
					Debug.LogWarning(String.Format(LogFormat, ex));
				}
			});
	}

	public static void Save()
	{
		PrepareCloudOperation(SavingProcess);
	}

	static void SavingProcess()
	{
		// Uses ReadNetworkOnly with UseLongestPlaytime, so when cloud versions conflict, the one
		// with more play time wins before the write.
		PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(fileName, DataSource.ReadNetworkOnly
			, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpenedForWriting);
	}

	public void Load()
	{
		// Local values are read before the cloud data is handed to SaveGame, so they survive the
		// swap.
		string company = Singleton<Player>.Instance.company;

		string leaveCompanyValue = SaveGame.GetString("leaveCompany", null);
		string takingOverCompanyValue = SaveGame.GetString("takingOverCompany", null);
		string detectionOfCheatingValue = SaveGame.GetString("detectionOfCheating", null);
		string settingsValue = SaveGame.GetString("settings", null);

		// GetSaveGameData takes Base64 text, so the raw bytes are encoded first.
		SaveGameData saveData = Singleton<SaveGame>.Instance.GetSaveGameData(System.Convert.ToBase64String(data));

		// If the local company is empty but the cloud one is not, the cloud's company,
		// leaveCompany and takingOverCompany are kept. For example, a local "" against a cloud "X"
		// keeps "X".
		bool isServerReset = string.IsNullOrEmpty(company) && saveData.dictionary.ContainsKey("company") && !string.IsNullOrEmpty((string)saveData.dictionary["company"]);
		if(!isServerReset)
		{
			SaveData("company", company, saveData);
			SaveData("leaveCompany", leaveCompanyValue, saveData);
			SaveData("takingOverCompany", takingOverCompanyValue, saveData);
		}

		CompanyTasksData companyTasksData = new CompanyTasksData();
		// companyTasks is always replaced, and the player must wait one hour (UTC) before taking
		// part again.
		companyTasksData.timeWhenPlayerCanTakePart = DateTime.UtcNow.AddHours(1);
		SaveData("companyTasks", JsonConvert.SerializeObject(companyTasksData), saveData);

		SaveData("detectionOfCheating", detectionOfCheatingValue, saveData);
		SaveData("settings", settingsValue, saveData);

		data = SaveGame.PrepareEncryptedData(saveData);

		Singleton<SaveGame>.Instance.LoadSaveGameFromCloud(data);
		// The old SaveGame object is destroyed before the Game scene loads.
		Destroy(Singleton<SaveGame>.Instance.gameObject);

		SceneManager.LoadScene("Game");
		Singleton<Player>.Instance.Load();
		StartCoroutine(Singleton<Player>.Instance.TryToLoadCompanyNameFromServer());
	}

	/// <summary>
	/// Adds or overwrites a key only for a non-empty value, so a null or empty local value leaves
	/// the cloud entry as it is.
	/// </summary>
	static void SaveData(string nameOfValue, string value, SaveGameData saveData)
	{
		if(!string.IsNullOrEmpty(value))
		{
			if (!saveData.dictionary.ContainsKey(nameOfValue))
				saveData.dictionary.Add(nameOfValue, value);
			else
				saveData.dictionary[nameOfValue] = value;
		}
	}

	static void OnSavedGameOpenedForWriting(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			SavedGameMetadataUpdate updatedMetadata = new SavedGameMetadataUpdate.Builder()
				.WithUpdatedDescription("Saved at " + DateTime.Now)
				.WithUpdatedPlayedTime(SaveGame.GetTimePlayed(default(DateTime)))
				.Build();

			byte[] updatedData = SaveGame.PrepareEncryptedData(null);

			savedGameClient.CommitUpdate(game, updatedMetadata, updatedData, OnSavedGameWritten);


			SaveGameData saveData = Singleton<SaveGame>.Instance.GetSaveGameData(System.Convert.ToBase64String(updatedData));
			// The cache is refreshed right after the commit request, without waiting for
			// OnSavedGameWritten.
			Singleton<SaveGameCloud>.Instance.data = updatedData;
			Singleton<SaveGameCloud>.Instance.saveGameIsAvailable = saveData.dictionary.ContainsKey("authToken") && !string.IsNullOrEmpty((string)saveData.dictionary["authToken"]);
		}
		else
		{
			ErrorSavingGameToCloud(status);
		}
	}

	public void OnSignIn()
	{
		PrepareCloudOperation(LoadingProcess);
	}

	static void LoadingProcess()
	{
		PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(fileName, DataSource.ReadNetworkOnly
			, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpenedForReading);
	}

	static void OnSavedGameOpenedForReading(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
			PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, OnSavedGameDataRead);
		else
			ErrorLoadingGameFromCloud(status);
	}

	static void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] bytes)
	{
		// A successful read with zero bytes counts as no save: it changes nothing and reports no
		// error.
		if (status == SavedGameRequestStatus.Success && bytes.Length != 0)
		{
			SaveGameData saveData = Singleton<SaveGame>.Instance.GetSaveGameData(System.Convert.ToBase64String(bytes));
			Singleton<SaveGameCloud>.Instance.data = bytes;
			Singleton<SaveGameCloud>.Instance.saveGameIsAvailable = saveData.dictionary.ContainsKey("authToken") && !string.IsNullOrEmpty((string)saveData.dictionary["authToken"]);

			// The load offer appears only when this read finishes while the Register scene is
			// active.
			if(SceneManager.GetActiveScene().name == "Register")
				Singleton<LoginManager>.Instance.ShowLoadingFromCloudPanel();
		}
		else if (status != SavedGameRequestStatus.Success) {
			ErrorLoadingGameFromCloud(status);
		}
	}

	static void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
			Singleton<SettingsPanel>.Instance.OnSaveSucces();
		else
			ErrorSavingGameToCloud(status);
	}
	static void ErrorSavingGameToCloud(SavedGameRequestStatus status)
	{
		Singleton<SettingsPanel>.Instance.OnSaveError();
	}

	static void ErrorLoadingGameFromCloud(SavedGameRequestStatus status)
	{
		Debug.LogWarning("Error loading game from GooglePlayGames cloud. Status: " + status);
		Singleton<SettingsPanel>.Instance.OnLoadError();
	}
}
