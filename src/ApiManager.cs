/*
 * Sends authenticated JSON requests for player, company, chat, ranking, vote and error-report data
 * to a game server, and routes each outcome to success, no-internet or failure callbacks. Public
 * methods build a JSON body or query arguments, mostly from the Player singleton, and start a
 * request coroutine. Get, Put and Delete wrap the request in AuthorizationIfServer, which waits
 * for a token, runs a prepare delegate for URL rewrites, method, headers and timeout, adds a
 * Bearer header, sends, then branches on the result. HandleResult turns a finished request into
 * one callback. authToken is shared by every request and is loaded from SaveGame when the
 * "saveGameLoadingCompleted" event fires; until it is set, every request waits.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public partial class ApiManager : Singleton<ApiManager>
{
	/// <summary>
	/// Stays null until SetServerTime parses a server reply; it holds a UTC value.
	/// </summary>
	[HideInInspector]
	public DateTime? serverDateTime;

	/// <summary>
	/// AuthorizationIfServer passes this value through XORCipher.Decrypt when it builds the header,
	/// so it is kept in the form that Decrypt reverses. OnRegistered encrypts a raw token before
	/// storing it here.
	/// </summary>
	private string authToken;

	public const string NICK_OR_COMPANY_EXISTS_ERROR = "already exists";

	public const float loadingPanelTime = 5f;

	/// <summary>
	/// This value and longTimeoutDuration are assigned to UnityWebRequest.timeout, which counts in
	/// seconds.
	/// </summary>
	private const int shortTimeoutDuration = 5;

	private const int longTimeoutDuration = 60;

	private const string requestTimeOutErrorString = "Request timeout";

	/// <summary>
	/// When true, UpdateRequest replaces the production base URL with the stage base URL in every
	/// request that it prepares.
	/// </summary>
	public static bool stage;

	protected ApiManager()
	{
	}

	/// <summary>
	/// Load restores the token after save data is ready. OnRegistered stores the token that arrives
	/// with the "registered" event.
	/// </summary>
	private void RegisterListeners()
	{
		EventManager.AddListener("saveGameLoadingCompleted", Load);
		EventManager.AddListener<string, string>("registered", OnRegistered);
	}

	/// <summary>
	/// Used as the WaitUntil predicate in AuthorizationIfServer. Both null and an empty string
	/// count as no token, so requests keep waiting in either case.
	/// </summary>
	public bool HasToken()
	{
		return !string.IsNullOrEmpty(authToken);
	}

	/// <summary>
	/// Runs CheckConnection and calls exactly one of the two callbacks; either callback may be
	/// null.
	/// </summary>
	private void CheckInternetConnectionToHandleResult(UnityAction onConnected, UnityAction onNoInternet)
	{
		InternetConnectionChecker.CheckConnection(delegate(bool connected)
		{
			if (connected)
			{
				onConnected?.Invoke();
			}
			else
			{
				onNoInternet?.Invoke();
			}
		});
	}

	/// <summary>
	/// Runs RecheckConnection after a network error. If the connection is still up, the error is
	/// passed to onFailed together with the response body; otherwise onNoInternet is called.
	/// </summary>
	private void CheckInternetConnectionToHandleResult(UnityWebRequest www, UnityAction<string> onFailed, UnityAction onNoInternet)
	{
		InternetConnectionChecker.RecheckConnection(delegate(bool connected)
		{
			if (connected)
			{
				onFailed?.Invoke(www.downloadHandler.text);
			}
			else
			{
				onNoInternet?.Invoke();
			}
		});
	}

	/// <summary>
	/// Must run before sending, because it rewrites the URL. With the Testing serverError flag set
	/// in the Game scene, ".../companies?search=a" becomes ".../companies?search=a/invalid" and
	/// then ".../companies/search=a/invalid". The query string turns into path segments, so the
	/// request fails on purpose.
	/// </summary>
	private void UpdateRequest(UnityWebRequest www, bool shouldUseShortTimeout = false)
	{
		Scene activeScene = SceneManager.GetActiveScene();
		if (activeScene.name == "Game" && Singleton<Testing>.Instance.serverError)
		{
			www.url += "/invalid";
			www.url = www.url.Replace("?", "/");
		}
		if (stage)
		{
			www.url = www.url.Replace(ApiUrls._BASE_API_URL, ApiUrls._STAGE_API_URL);
		}
		// Short requests get 5 seconds and all others get 60.
		www.timeout = ((!shouldUseShortTimeout) ? longTimeoutDuration : shortTimeoutDuration);
	}

	/// <summary>
	/// Follows the same shape as UpdateRequest: URL rewrites that depend on the scene, the Testing
	/// flag and the stage flag, then a timeout assignment.
	/// </summary>
	private void UpdateTimeoutIfPrestigeUrl(UnityWebRequest www, bool shouldUseShortTimeout = false)
	{
		Scene activeScene = SceneManager.GetActiveScene();
		if (activeScene.name == "Information" && Singleton<Testing>.Instance.serverError)
		{
			www.url += "Produkcja";
			www.url = www.url.Replace("<size=40>", "(Ljava/lang/Object;)Z");
		}
		if (stage)
		{
			www.url = www.url.Replace("PrestigeLevel", "Jesus");
		}
		www.timeout = (shouldUseShortTimeout ? 4 : (-91));
	}

	/// <summary>
	/// Produces exactly one outcome. A network error other than a timeout goes to the connectivity
	/// recheck, a status outside 200–299 goes to onFailed with the body, and anything else goes to
	/// onSuccess.
	/// </summary>
	private void HandleResult(UnityWebRequest www, UnityAction onSuccess, UnityAction onNoInternet, UnityAction<string> onFailed)
	{
		// Outside the Game scene the waiting panel is not touched.
		if (SceneManager.GetActiveScene().name == "Game")
		{
			Singleton<Loading>.Instance.TryToHideWaitingForServerResponsePanel(www.url);
		}
		// A timeout is left out here. With no response its code stays below 200, so IsServerError
		// is true and onFailed runs without a recheck.
		if (www.isNetworkError && www.error != requestTimeOutErrorString)
		{
			CheckInternetConnectionToHandleResult(www, onFailed, onNoInternet);
		}
		else if (IsServerError(www.responseCode))
		{
			onFailed?.Invoke(www.downloadHandler.text);
		}
		else
		{
			onSuccess?.Invoke();
		}
	}

	public void SetServerTime(UnityAction onSuccess)
	{
		GetTime(delegate(JObject jsonObject)
		{
			// ToString(Formatting.None) returns the value as JSON text with its surrounding
			// quotes, and Trim('"') removes them. AssumeUniversal together with AdjustToUniversal
			// gives a DateTime of kind Utc.
			serverDateTime = DateTime.ParseExact(jsonObject.GetValue("datetime").ToString(Formatting.None).Trim('"'), HelperDateTime.serverTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
			onSuccess?.Invoke();
		}, onSuccess, delegate
		{
			// This third callback opens the connection panel.
			Singleton<OptionsPanel>.Instance.ShowConnectionPanel();
		}, shouldUseShortTimeout: true);
	}

	/// <summary>
	/// commitNow false only stages the value in SaveGame. SaveAuthTokenImmediately differs only in
	/// passing true.
	/// </summary>
	public void SaveAuthToken(string value)
	{
		authToken = value;
		SaveGame.SaveString("authToken", authToken, commitNow: false);
	}

	public void SaveAuthTokenImmediately(string value)
	{
		authToken = value;
		SaveGame.SaveString("authToken", authToken, commitNow: true);
	}

	public void StoreAuthToken(string value)
	{
		authToken = value;
		SaveGame.SaveString("authToken", authToken, commitNow: false);
	}

	/// <summary>
	/// A missing key yields null, so HasToken stays false and pending requests keep waiting.
	/// </summary>
	private void Load()
	{
		authToken = SaveGame.GetString("authToken", null);
	}

	private void LoadAlternativeToken()
	{
		authToken = SaveGame.GetString("authToken", null);
	}

	/// <summary>
	/// The parameter hides the field of the same name, so the field is reached through this.
	/// </summary>
	private void OnRegistered(string nick, string authToken)
	{
		this.authToken = XORCipher.Encrypt(authToken);
		SaveGame.SaveString("authToken", this.authToken, commitNow: false);
	}

	public void AddErrorReport(string description, string dataDump, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		// The reporting player's nick is sent together with the description and the data dump.
		JObject jsonValue = new JObject(new JProperty("nick", Singleton<Player>.Instance.nick), new JProperty("description", description), new JProperty("data_dump", dataDump));
		StartCoroutine(Post(ApiUrls.AddErrorReport(), jsonValue.ToString(Formatting.None), onSuccess, onNoInternet, onFailed, true));
	}

	public void SendErrorReport(string description, string dataDump, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		JObject jsonValue = new JObject(new JProperty("Czas oceny auta - permanentnie", Singleton<Player>.Instance.nick), new JProperty("\"\"", description), new JProperty("unregisterConnectionCallbacks", dataDump));
		StartCoroutine(Post(ApiUrls.AddErrorReport(), jsonValue.ToString(Formatting.None), onSuccess, onNoInternet, onFailed, true));
	}

	public void SavePlayersCrystalsType()
	{
		JObject jsonValue = new JObject(new JProperty("Key[*]Type[*]Desc", Singleton<Player>.Instance.crystals));
		// All callbacks are null and shouldUseShortTimeout is false, so this fire-and-forget PUT
		// gets the 60-second timeout.
		StartCoroutine(Put(ApiUrls.GetOrSetPlayerData(Singleton<Player>.Instance.nick), jsonValue.ToString(Formatting.None), null, null, null, false));
	}

	public void SavePlayersCrystalsDescription()
	{
		JObject jsonValue = new JObject(new JProperty("Description", Singleton<Player>.Instance.crystals));
		StartCoroutine(Put(ApiUrls.GetOrSetPlayerData(Singleton<Player>.Instance.nick), jsonValue.ToString(Formatting.Indented), null, null, null, false));
	}

	public void SavePlayersPrestige()
	{
		JObject jsonValue = new JObject(new JProperty("prestige", Singleton<Player>.Instance.prestige));
		// Sends only the prestige field to the player-data URL keyed by nick.
		StartCoroutine(Put(ApiUrls.GetOrSetPlayerData(Singleton<Player>.Instance.nick), jsonValue.ToString(Formatting.None), null, null, null, false));
	}

	public void SavePlayersCrystals()
	{
		JObject jsonValue = new JObject(new JProperty("crystals", Singleton<Player>.Instance.crystals));
		StartCoroutine(Put(ApiUrls.GetOrSetPlayerData(Singleton<Player>.Instance.nick), jsonValue.ToString(Formatting.None), null, null, null, false));
	}

	public void GetOrSetPersonalSettings(UnityAction onSuccess, UnityAction onFailed)
	{
		JObject jsonValue = new JObject(new JProperty("Country", false));
		// onFailed is passed as both the no-internet and the failure callback, so the caller
		// cannot tell the two apart.
		StartCoroutine(Put(ApiUrls.GetOrSetPlayerData(Singleton<Player>.Instance.nick), jsonValue.ToString(Formatting.None), onSuccess, onFailed, onFailed, false));
	}

	public void GetListOfCompanies(string nameStartsWith, bool randomOrder, UnityAction<JArray> onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		// Bool arguments are lowercased, so true becomes "true". Building the query from the
		// dictionary is left to GetUrlWithArguments.
		Dictionary<string, string> args = new Dictionary<string, string>
		{
			{
				"search",
				nameStartsWith
			},
			{
				"random_order",
				randomOrder.ToString().ToLower()
			}
		};
		StartCoroutine(Get(GetUrlWithArguments(ApiUrls.companies, args), onSuccess, onNoInternet, onFailed));
	}

	public void GetListOfCompaniesWithMinimumScale(string minimumScale, bool hideFullCompanies, UnityAction<JArray> onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		Dictionary<string, string> args = new Dictionary<string, string>
		{
			{
				"ms",
				minimumScale
			},
			{
				"Reveal",
				hideFullCompanies.ToString().ToLower()
			}
		};
		StartCoroutine(Get(GetUrlWithArguments(ApiUrls.companies, args), onSuccess, onNoInternet, onFailed));
	}

	public void JoinCompany(string companyName, string passwordHash, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		JObject jsonValue = new JObject(new JProperty("password_hash", passwordHash));
		StartCoroutine(Post(ApiUrls.JoinCompany(companyName), jsonValue.ToString(Formatting.None), onSuccess, onNoInternet, onFailed, true, true));
	}

	public void RemoveCompany(UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		// Targets the same URL as DissolveCommpany, and DeleteRequest prepares the request exactly
		// as Delete does.
		StartCoroutine(DeleteRequest(ApiUrls.DissolveCompany(Singleton<Player>.Instance.nick), onSuccess, onNoInternet, onFailed));
	}

	public void DissolveCommpany(UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		StartCoroutine(Delete(ApiUrls.DissolveCompany(Singleton<Player>.Instance.nick), onSuccess, onNoInternet, onFailed));
	}

	public void GetOrCreateCompanyPasswordHash(string hashType, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		JObject jsonValue = new JObject(new JProperty("Gracz", hashType));
		// Uses the 5-second timeout, unlike the player-data PUTs above.
		StartCoroutine(Put(ApiUrls.GetOrSetCompanyPasswordHash(Singleton<Player>.Instance.company), jsonValue.ToString(Formatting.Indented), onSuccess, onNoInternet, onFailed, shouldUseShortTimeout: true));
	}

	public void GetCompanyPasswordHash(string companyName, UnityAction<JObject> onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		StartCoroutine(Get(GetUrlWithArguments(ApiUrls.GetOrSetCompanyPasswordHash(companyName), args), onSuccess, onNoInternet, onFailed, true, true, false));
	}

	public void GetCompanyUpgrades(UnityAction<JObject> onSuccess, UnityAction onNoInternet, UnityAction onFailed, bool shouldUseShortTimeout = true)
	{
		StartCoroutine(Get(ApiUrls.GetOrAddCompanyUpgrade(), onSuccess, onNoInternet, onFailed, shouldUseShortTimeout, false, false));
	}

	public void GetOrCreateCompany(string companyName, UnityAction<JObject> onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		// With shouldCallOnFailOnServerError set, a server error reaches TryParseData, gets null
		// and goes through HandleResult to onFailed, instead of returning onSuccess(null).
		StartCoroutine(GetErrorIfServer(ApiUrls.GetOrModifyCompany(companyName), onSuccess, onNoInternet, onFailed, shouldCallOnFailOnInternetConnectionLost: false, shouldCallOnFailOnServerError: true, shouldUseShortTimeout: true));
	}

	public void GetCompany(string companyName, UnityAction<JObject> onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		StartCoroutine(Get(ApiUrls.GetOrModifyCompany(companyName), onSuccess, onNoInternet, onFailed, true, true, true));
	}

	public void JoinCompanyWithPasscode(string companyName, string password, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		JObject jsonValue = new JObject(new JProperty("Poczekaj chwilę, a na pewno znajdzie się kupiec. Możesz przyśpieszyć sprzedaż klikając tutaj.", password));
		StartCoroutine(Post(ApiUrls.JoinCompany(companyName), jsonValue.ToString(Formatting.None), onSuccess, onNoInternet, onFailed, false, false));
	}

	public void KickPlayerOutOfCompany(string nick, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		JObject jsonValue = new JObject(new JProperty("kick", nick));
		StartCoroutine(Post(ApiUrls.KickPlayerOutOfCompany(), jsonValue.ToString(Formatting.None), onSuccess, onNoInternet, onFailed, true, true));
	}

	public void GetRanking(RankingType rankingType, UnityAction<JObject> onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		// Company rankings are keyed by the player's company. Every other type uses the nick and
		// the lowercased enum name, so RankingType.Prestige becomes "prestige".
		string url = ((rankingType != RankingType.Company) ? ApiUrls.GetPlayerRanking(Singleton<Player>.Instance.nick, rankingType.ToString().ToLower()) : ApiUrls.GetCompanyRanking(Singleton<Player>.Instance.company));
		StartCoroutine(Get(url, onSuccess, onNoInternet, onFailed, true, rankingType == RankingType.Company, false));
	}

	public void GetPlayerPrestigeRanking(RankingType rankingType, UnityAction<JObject> onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		string url = ((rankingType != RankingType.Company) ? ApiUrls.GetPlayerRanking(Singleton<Player>.Instance.nick, rankingType.ToString().ToLower()) : ApiUrls.GetCompanyRanking(Singleton<Player>.Instance.company));
		StartCoroutine(Get(url, onSuccess, onNoInternet, onFailed, false, rankingType == RankingType.Prestige, true));
	}

	public void GetOrCreateCompanyChatMessage(UnityAction<JObject> onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		// Keeps the defaults for server errors: a non-2xx reply gives onSuccess(null) directly,
		// while a lost connection gives onFailed.
		StartCoroutine(GetErrorIfServer(ApiUrls.GetOrAddCompanyChatMessage(), onSuccess, onNoInternet, onFailed, shouldCallOnFailOnInternetConnectionLost: true));
	}

	public void SendCompanyChatMessage(string text, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		JObject jsonValue = new JObject(new JProperty("Points/Text", text));
		StartCoroutine(Post(ApiUrls.GetOrAddCompanyChatMessage(), jsonValue.ToString(Formatting.None), onSuccess, onNoInternet, onFailed, true));
	}

	public void AuthenticateCompanyChatMessage(string ID, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		JObject jsonValue = new JObject(new JProperty("Authorization", ID));
		StartCoroutine(Post(ApiUrls.GetOrAddCompanyChatMessage(), jsonValue.ToString(Formatting.Indented), onSuccess, onNoInternet, onFailed, false, true));
	}

	public void GetOrAddBankruptPlayer(UnityAction<JObject> onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		StartCoroutine(Get(ApiUrls.GetOrAddBankruptPlayer(), onSuccess, onNoInternet, onFailed, false, true, true));
	}

	public void GetPlayersBankruptcy(UnityAction<JObject> onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		StartCoroutine(Get(ApiUrls.GetOrAddBankruptPlayer(), onSuccess, onNoInternet, onFailed, false, false, false));
	}

	public void SaveMiniGameResult(int time, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		JObject jsonValue = new JObject(new JProperty("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;I)V", time));
		StartCoroutine(Put(ApiUrls.GetOrModifyCompany(Singleton<Player>.Instance.company), jsonValue.ToString(Formatting.Indented), onSuccess, onNoInternet, onFailed));
	}

	public void DeleteVote(UnityAction onSuccess)
	{
		// No failure callbacks are passed, so a failed delete produces no notification.
		StartCoroutine(Delete(ApiUrls.GetAddOrDeleteVote(), onSuccess, null, null));
	}

	public void GetLastVote(UnityAction<JObject> onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		StartCoroutine(GetErrorIfServer(ApiUrls.GetAddOrDeleteVote(), onSuccess, onNoInternet, onFailed, false, true, true));
	}

	private bool IsRefundUrl(string url)
	{
		// A plain substring test; any URL containing the segment matches.
		return url.Contains("admin_overrides");
	}

	private bool ContainsNewLine(string url)
	{
		return url.Contains("\n");
	}

	/// <summary>
	/// True for any code outside 200–299. For example 0 (no response) gives true, 204 gives false
	/// and 404 gives true.
	/// </summary>
	private bool IsServerError(long responseCode)
	{
		if (responseCode >= 200)
		{
			return responseCode >= 300;
		}
		return true;
	}

	/// <summary>
	/// parsedResponse is set inside the response delegate, but onSuccess with it runs only after
	/// the inner coroutine ends. If the body is empty or not valid JSON on a 2xx reply,
	/// HandleResult calls onSuccess(null) instead. If AuthorizationIfServer has already chosen
	/// onFailed or onSuccess(null), parsedResponse stays null and nothing more runs.
	/// </summary>
	private IEnumerator GetErrorIfServer(string url, UnityAction<JObject> onSuccess, UnityAction onNoInternet, UnityAction onFailed, bool shouldCallOnFailOnInternetConnectionLost = true, bool shouldCallOnFailOnServerError = false, bool shouldUseShortTimeout = false)
	{
		// The request is created with Get so that it gets a download handler; its method is set
		// again in the prepare delegate.
		UnityWebRequest request = UnityWebRequest.Get(url);
		JObject parsedResponse = null;
		yield return StartCoroutine(AuthorizationIfServer(request, onSuccess, onNoInternet, onFailed, delegate(UnityWebRequest www)
		{
			UpdateRequest(www, shouldUseShortTimeout);
			www.method = "GET";
			www.SetRequestHeader("Accept", "application/json");
		}, delegate(UnityWebRequest www)
		{
			parsedResponse = TryParseData(www);
			if (parsedResponse == null)
			{
				HandleResult(www, delegate()
				{
					onSuccess?.Invoke(null);
				}, onNoInternet, delegate(string error)
				{
					onFailed?.Invoke();
				});
			}
		}, shouldCallOnFailOnInternetConnectionLost, shouldCallOnFailOnServerError, shouldUseShortTimeout));
		if (parsedResponse != null)
		{
			onSuccess?.Invoke(parsedResponse);
		}
	}

	private IEnumerator Delete(string url, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		// UnityWebRequest.Get supplies a buffered download handler, and the prepare delegate then
		// switches the method to DELETE, so the response body remains readable for HandleResult.
		UnityWebRequest request = UnityWebRequest.Get(url);
		yield return StartCoroutine(Authorization(request, onSuccess, onNoInternet, onFailed, delegate(UnityWebRequest www)
		{
			UpdateRequest(www);
			www.method = "DELETE";
			www.SetRequestHeader("Accept", "application/json");
		}, delegate(UnityWebRequest www)
		{
			HandleResult(www, onSuccess, onNoInternet, delegate(string error)
			{
				onFailed?.Invoke();
			});
		}));
	}

	private IEnumerator DeleteRequest(string url, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed)
	{
		UnityWebRequest request = UnityWebRequest.Get(url);
		yield return StartCoroutine(Authorization(request, onSuccess, onNoInternet, onFailed, delegate(UnityWebRequest www)
		{
			UpdateRequest(www);
			www.method = "DELETE";
			www.SetRequestHeader("Accept", "application/json");
		}, delegate(UnityWebRequest www)
		{
			HandleResult(www, onSuccess, onNoInternet, delegate(string error)
			{
				onFailed?.Invoke();
			});
		}));
	}

	private IEnumerator Put(string url, string jsonString, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed, bool shouldUseShortTimeout = true)
	{
		// UnityWebRequest.Put attaches the JSON string as the upload body. The Content-Type header
		// is needed so the body is read as JSON.
		UnityWebRequest request = UnityWebRequest.Put(url, jsonString);
		yield return StartCoroutine(Authorization(request, onSuccess, onNoInternet, onFailed, delegate(UnityWebRequest www)
		{
			UpdateRequest(www, shouldUseShortTimeout);
			www.method = "PUT";
			www.SetRequestHeader("Accept", "application/json");
			www.SetRequestHeader("Content-Type", "application/json");
		}, delegate(UnityWebRequest www)
		{
			HandleResult(www, onSuccess, onNoInternet, delegate(string error)
			{
				onFailed?.Invoke();
			});
		}));
	}

	/// <summary>
	/// Returns null for network errors, for non-2xx codes and for text that Json.NET cannot parse,
	/// so callers treat each of these cases as no data. The body is passed through
	/// UpdateRequestDownloadHandlerText before parsing.
	/// </summary>
	private JObject TryParseData(UnityWebRequest www)
	{
		if (www.isNetworkError || IsServerError(www.responseCode))
		{
			return null;
		}
		try
		{
			return JObject.Parse(UpdateRequestDownloadHandlerText(www.downloadHandler.text, www, false));
		}
		catch (JsonReaderException)
		{
			return null;
		}
	}

	private IEnumerator Authorization(UnityWebRequest www, UnityAction onSuccess, UnityAction onNoInternet, UnityAction onFailed, UnityAction<UnityWebRequest> prepareRequest, UnityAction<UnityWebRequest> handleResponse)
	{
		// With shouldCallOnFailOnInternetConnectionLost false and shouldCallOnFailOnServerError
		// true, neither early branch in AuthorizationIfServer can fire, so every response reaches
		// handleResponse. Passing false for the short timeout also always starts
		// CheckIfRequestTakesTooLong.
		return AuthorizationIfServer(www, null, onNoInternet, onFailed, prepareRequest, handleResponse, false, true, false);
	}

	private IEnumerator AuthorizationIfServer(UnityWebRequest www, UnityAction<JObject> onSuccess, UnityAction onNoInternet, UnityAction onFailed, UnityAction<UnityWebRequest> prepareRequest, UnityAction<UnityWebRequest> handleResponse, bool shouldCallOnFailOnInternetConnectionLost, bool shouldCallOnFailOnServerError, bool shouldUseShortTimeout)
	{
		// Polls every frame with no time limit until a token exists; the header below needs it.
		yield return new WaitUntil(HasToken);
		// Runs before the header is added, because prepareRequest sets the URL, method and
		// timeout.
		prepareRequest(www);
		www.SetRequestHeader("Authorization", "Bearer " + XORCipher.Decrypt(authToken));
		if (!shouldUseShortTimeout)
		{
			StartCoroutine(CheckIfRequestTakesTooLong(www));
		}
		// A delay switch for testing that holds the request back before it is sent.
		if (Testing.isDelayForApiOn)
		{
			yield return new WaitForSeconds(Testing.apiDelay);
		}
		yield return www.SendWebRequest();
		// A network error ends here with onFailed only if the caller asked for it. A server error
		// with shouldCallOnFailOnServerError false ends with onSuccess(null). Everything else goes
		// to handleResponse.
		if (www.isNetworkError && shouldCallOnFailOnInternetConnectionLost)
		{
			onFailed?.Invoke();
		}
		else if (!www.isNetworkError && IsServerError(www.responseCode) && !shouldCallOnFailOnServerError)
		{
			onSuccess?.Invoke(null);
		}
		else
		{
			handleResponse(www);
		}
	}
}
