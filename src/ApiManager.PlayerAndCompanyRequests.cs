/*
 * Sends the game's player and company API requests through UnityWebRequest coroutines started on
 * this component. Public methods build small JSON bodies, mostly from fields of the Player
 * singleton, pick a GET, POST, PUT or DELETE helper and start it with StartCoroutine. The GET and
 * POST helpers follow one sequence: create the request, configure it with UpdateRequest,
 * optionally start a timeout watcher, optionally add a bearer header from the decrypted authToken,
 * optionally wait for the test delay, send, then pass the finished request to HandleResult. Empty
 * response bodies can be replaced with empty JSON by UpdateRequestDownloadHandlerText.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class ApiManager : Singleton<ApiManager> {

	/// <summary>
	/// Runs on every enable, so listener registration repeats each time the component is
	/// re-enabled.
	/// </summary>
	void OnEnable() {
		RegisterListeners();
	}

	/// <summary>
	/// Start runs once, after the first OnEnable, so Load happens after listeners are registered.
	/// </summary>
	void Start() {
		Load();
	}

	public void GetVotingResults(UnityAction<JObject> onSucceed) {
		// No error callbacks are passed, so only success is reported; the timeout watcher is off
		// and the token is sent if one exists.
		IEnumerator coroutine = Get(ApiUrls.GetVotingResults(), onSucceed, null, null, checkIfTooLong: false, UseAuth: true);
		StartCoroutine(coroutine);
	}

	public void GetCompanyMembers(UnityAction<JObject> onSucceed, UnityAction onError, UnityAction onServerErrorPresent) {
		// The timeout watcher runs only when a server-error callback is supplied, and this request
		// never sends the token.
		IEnumerator coroutine = Get(ApiUrls.GetCompanyMembers(), onSucceed, onError, onServerErrorPresent, !(onServerErrorPresent is null), UseAuth: false);
		StartCoroutine(coroutine);
	}

	public void RegisterCompany(string name, UnityAction onSucceed, UnityAction onError, UnityAction<string> onUniqueConstraintError) {
		// The body is sent compact (Formatting.None) with the name under "company_name".
		JObject JSONdata = new JObject(new JProperty("company_name", name));
		IEnumerator coroutine = Post(ApiUrls.registerCompany, JSONdata.ToString(Newtonsoft.Json.Formatting.None), onSucceed, onError, onUniqueConstraintError, true);
		StartCoroutine(coroutine);
	}

	public void GetCountries(UnityAction<JArray> onSucceed, UnityAction onError, UnityAction onServerErrorPresent) {
		// Uses the JArray overload, which always starts the timeout watcher and sends the token
		// whenever one exists.
		IEnumerator coroutine = Get(ApiUrls.countries, onSucceed, onError, onServerErrorPresent);
		StartCoroutine(coroutine);
	}

	/// <summary>
	/// Defaults give a watched request without auth; isShortRequest is only forwarded to
	/// UpdateRequest.
	/// </summary>
	private IEnumerator Get(string url, UnityAction<JObject> onSucceed, UnityAction onError, UnityAction onServerErrorPresent, bool checkIfTooLong = true, bool UseAuth = false, bool isShortRequest = false) {
		UnityWebRequest uwr = UnityWebRequest.Get(url);
		UpdateRequest(uwr, isShortRequest);
		if (checkIfTooLong) {
			// The watcher starts before the test delay and the send, so it runs alongside both.
			StartCoroutine(CheckIfRequestTakesTooLong(uwr));
		}
		if (UseAuth && HasToken()) {
			uwr.SetRequestHeader("Authorization", "Bearer " + XORCipher.Decrypt(authToken));
		}
		if (Testing.isDelayForApiOn) {
			yield return new WaitForSeconds(Testing.apiDelay);
		}
		// Yielding the send operation suspends the coroutine until the request finishes, so
		// HandleResult sees the final state whether it succeeded or failed.
		yield return uwr.SendWebRequest();
		HandleResult(uwr, onSucceed, onError, onServerErrorPresent);
	}

	/// <summary>
	/// Unlike the JObject overload, every option here is fixed: short request, watcher on, token
	/// sent when available.
	/// </summary>
	private IEnumerator Get(string url, UnityAction<JArray> onSucceed, UnityAction onError, UnityAction onServerErrorPresent) {
		UnityWebRequest uwr = UnityWebRequest.Get(url);
		UpdateRequest(uwr, true);
		StartCoroutine(CheckIfRequestTakesTooLong(uwr));
		if (HasToken()) uwr.SetRequestHeader("Authorization", "Bearer " + XORCipher.Decrypt(authToken));
		if (Testing.isDelayForApiOn) {
			yield return new WaitForSeconds(Testing.apiDelay);
		}
		yield return uwr.SendWebRequest();
		HandleResult(uwr, onSucceed, onError, onServerErrorPresent);
	}

	/// <summary>
	/// Serializes the JObject itself and starts no timeout watcher, unlike the string-body
	/// overload.
	/// </summary>
	private IEnumerator Post(string url, JObject JSONdata, UnityAction<JObject> onSucceed, UnityAction onError, UnityAction<string> onUniqueConstraintError) {
		UnityWebRequest uwr = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);
		byte[] encodedActionBody = System.Text.Encoding.UTF8.GetBytes(JSONdata.ToString(Newtonsoft.Json.Formatting.None));
		uwr.uploadHandler = new UploadHandlerRaw(encodedActionBody);
		uwr.downloadHandler = new DownloadHandlerBuffer();
		uwr.SetRequestHeader("Content-Type", "text/json");
		if (HasToken()) uwr.SetRequestHeader("Authorization", "Bearer " + XORCipher.Decrypt(authToken));
		// UpdateRequest runs after the headers are set here, whereas the GET helpers call it
		// first.
		UpdateRequest(uwr, true);
		if (Testing.isDelayForApiOn) {
			yield return new WaitForSeconds(Testing.apiDelay);
		}
		yield return uwr.SendWebRequest();
		HandleResult(uwr, onSucceed, onError, onUniqueConstraintError);
	}

	/// <summary>
	/// Defaults send the token and start the watcher; callers in this file pass both as true
	/// explicitly.
	/// </summary>
	private IEnumerator Post(string url, string JSONdata, UnityAction onSucceed, UnityAction onError, UnityAction onServerErrorPresent, bool UseAuth = true, bool checkIfTooLong = true) {
		UnityWebRequest uwr = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);
		byte[] encodedActionBody = System.Text.Encoding.UTF8.GetBytes(JSONdata);
		uwr.uploadHandler = new UploadHandlerRaw(encodedActionBody);
		uwr.downloadHandler = new DownloadHandlerBuffer();
		uwr.SetRequestHeader("Content-Type", "text/json");
		if (UseAuth && HasToken()) {
			uwr.SetRequestHeader("Authorization", "Bearer " + XORCipher.Decrypt(authToken));
		}
		UpdateRequest(uwr, true);
		if (checkIfTooLong) {
			StartCoroutine(CheckIfRequestTakesTooLong(uwr));
		}
		if (Testing.isDelayForApiOn) {
			yield return new WaitForSeconds(Testing.apiDelay);
		}
		yield return uwr.SendWebRequest();
		HandleResult(uwr, onSucceed, onError, onServerErrorPresent);
	}

	public void LeaveCompany(UnityAction onSucceed, UnityAction onError, UnityAction onServerErrorPresent) {
		JObject JSONdata = new JObject(new JProperty("nick", Singleton<Player>.Instance.nick));
		// The two trailing true values are UseAuth and checkIfTooLong.
		IEnumerator coroutine = Post(ApiUrls.LeaveCompany(), JSONdata.ToString(Newtonsoft.Json.Formatting.None), onSucceed, onError, onServerErrorPresent, true, true);
		StartCoroutine(coroutine);
	}

	public void GetMiniGameResults(bool beginOfRace, UnityAction<JObject> onSucceed, UnityAction onError, UnityAction onServerErrorPresent) {
		// The player's company and the beginOfRace flag both go into the URL, so the server
		// decides which results to return.
		IEnumerator coroutine = Get(ApiUrls.GetMiniGameResults(Singleton<Player>.Instance.company, beginOfRace), onSucceed, onError, onServerErrorPresent, checkIfTooLong: true, UseAuth: true);
		StartCoroutine(coroutine);
	}

	public void SavePlayersMoney() {
		// A negative balance is sent as 0; otherwise money is cast to long and then ulong, e.g.
		// money 250 is sent as "money": 250.
		JObject JSONdata = new JObject(new JProperty("money", (ulong)(Singleton<Player>.Instance.hasNegativeAmountOfMoney ? 0L : (long)Singleton<Player>.Instance.money)));
		// Fire-and-forget: no callbacks, so a failed save is not reported to the caller.
		IEnumerator coroutine = Put(ApiUrls.GetOrSetPlayerData(Singleton<Player>.Instance.nick), JSONdata.ToString(Newtonsoft.Json.Formatting.None), null, null, null, false);
		StartCoroutine(coroutine);
	}

	public void IncreasePlayersMoney(string moneyAmountChanged, UnityAction onSucceed, UnityAction onError, UnityAction onServerErrorPresent) {
		JObject JSONdata = new JObject(new JProperty("moneyAmountChanged", moneyAmountChanged));
		// The last Put flag is true exactly when no server-error callback is given.
		IEnumerator coroutine = Put(ApiUrls.GetOrSetPlayerData(Singleton<Player>.Instance.nick), JSONdata.ToString(Newtonsoft.Json.Formatting.None), onSucceed, onError, onServerErrorPresent, onServerErrorPresent is null);
		StartCoroutine(coroutine);
	}

	public void SavePlayersEarnedMoney() {
		// Fire-and-forget save of earnedMoney under "money_earned".
		JObject JSONdata = new JObject(new JProperty("money_earned", Singleton<Player>.Instance.earnedMoney));
		IEnumerator coroutine = Put(ApiUrls.GetOrSetPlayerData(Singleton<Player>.Instance.nick), JSONdata.ToString(Newtonsoft.Json.Formatting.None), null, null, null, false);
		StartCoroutine(coroutine);
	}

	public void SavePlayersFans() {
		JObject JSONdata = new JObject(new JProperty("fans", Singleton<Player>.Instance.fans));
		IEnumerator coroutine = Put(ApiUrls.GetOrSetPlayerData(Singleton<Player>.Instance.nick), JSONdata.ToString(Newtonsoft.Json.Formatting.None), null, null, null, false);
		StartCoroutine(coroutine);
	}

	public void SendPlayersFans() {
		// Sends the same fans value as SavePlayersFans but under a different key, also without
		// callbacks.
		JObject JSONdata = new JObject(new JProperty("s]", Singleton<Player>.Instance.fans));
		IEnumerator coroutine = Put(ApiUrls.GetOrSetPlayerData(Singleton<Player>.Instance.nick), JSONdata.ToString(Newtonsoft.Json.Formatting.None), null, null, null, false);
		StartCoroutine(coroutine);
	}

	/// <summary>
	/// The nick is a parameter, so this can update a player other than the local one.
	/// </summary>
	public void SavePlayersCompanyAndRank(string nick, string companyName, string rank, UnityAction onSucceed, UnityAction onError, UnityAction onServerErrorPresent) {
		JObject JSONdata = new JObject(new JProperty("company_name", companyName), new JProperty("rank", rank));
		IEnumerator coroutine = Put(ApiUrls.GetOrSetPlayerData(nick), JSONdata.ToString(Newtonsoft.Json.Formatting.None), onSucceed, onError, onServerErrorPresent, true);
		StartCoroutine(coroutine);
	}

	public void SaveDetectionOfCheating(UnityAction onSucceed, UnityAction onError) {
		JObject JSONdata = new JObject(new JProperty("is_cheater", true));
		// onError handles both general errors and server errors.
		IEnumerator coroutine = Put(ApiUrls.GetOrSetPlayerData(Singleton<Player>.Instance.nick), JSONdata.ToString(Newtonsoft.Json.Formatting.None), onSucceed, onError, onError, false);
		StartCoroutine(coroutine);
	}

	public void SaveLeaveCompany() {
		JObject JSONdata = new JObject(new JProperty("leaveCompany", Singleton<Player>.Instance.earnedMoney));
		// Indented formatting still yields valid JSON; unlike the other fire-and-forget saves, the
		// last Put flag is true.
		IEnumerator coroutine = Put(ApiUrls.GetOrSetPlayerData(Singleton<Player>.Instance.nick), JSONdata.ToString(Newtonsoft.Json.Formatting.Indented), null, null, null, true);
		StartCoroutine(coroutine);
	}
	
	public void GetOrSetCompanyPasswordHashResult(string companyName, UnityAction<JObject> onSuccessLogin, UnityAction onUnauthorized, UnityAction onServerErrorPresent) {
		// The dictionary stays empty, so GetUrlWithArguments is called with no extra parameters.
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// The positional true values are checkIfTooLong, UseAuth and isShortRequest.
		IEnumerator coroutine = Get(GetUrlWithArguments(ApiUrls.GetOrSetCompanyPasswordHash(companyName), parameters), onSuccessLogin, onUnauthorized, onServerErrorPresent, true, true, true);
		StartCoroutine(coroutine);
	}

	public void UpdateOrAddCompanies(int companies, UnityAction onSucceed, UnityAction onError, UnityAction onServerErrorPresent) {
		// The target company comes from the Player singleton, and the int count is the only field
		// in the body.
		JObject JSONdata = new JObject(new JProperty("com/google/android/gms/games/Games", companies));
		IEnumerator coroutine = Put(ApiUrls.GetOrModifyCompany(Singleton<Player>.Instance.company), JSONdata.ToString(Newtonsoft.Json.Formatting.None), onSucceed, onError, onServerErrorPresent, true);
		StartCoroutine(coroutine);
	}

	public void AddChatMessage(string message, UnityAction onSucceed, UnityAction onError, UnityAction onServerError) {
		JObject JSONdata = new JObject(new JProperty("/", message));
		// The message goes out as indented JSON, with auth and the timeout watcher on.
		IEnumerator coroutine = Post(ApiUrls.GetOrAddCompanyChatMessage(), JSONdata.ToString(Newtonsoft.Json.Formatting.Indented), onSucceed, onError, onServerError, true, true);
		StartCoroutine(coroutine);
	}

	public void DissolveCompany(UnityAction onSucceed, UnityAction onError, UnityAction onServerErrorPresent) {
		// The URL is built from the local player's nick, not from a company name.
		IEnumerator coroutine = Delete(ApiUrls.DissolveCompany(Singleton<Player>.Instance.nick), onSucceed, onError, onServerErrorPresent);
		StartCoroutine(coroutine);
	}

	/// <summary>
	/// Returns the iterator object directly instead of yielding, so callers must pass it to
	/// StartCoroutine for it to run alongside the request.
	/// </summary>
	private IEnumerator CheckIfRequestTakesTooLong(UnityWebRequest uwr) {
		return new RequestTimeoutIterator { request = uwr };
	}

	/// <summary>
	/// For a null or empty body, records a Crashlytics custom exception with the URL, status code
	/// and headers unless IsRefundUrl matches, then returns "[]" when isGetAll or "{}" otherwise,
	/// so JSON parsing gets an empty array or object instead of failing.
	/// </summary>
	private string UpdateRequestDownloadHandlerText(string textFromServer, UnityWebRequest uwr, bool isGetAll) {
		if (string.IsNullOrEmpty(textFromServer)) {
			if (!IsRefundUrl(uwr.url)) {
				string data = "url=" + uwr.url + "\nresponse code=" + uwr.responseCode + "\nresponse headers=" + JsonConvert.SerializeObject(uwr.GetResponseHeaders());
				Fabric.Crashlytics.Crashlytics.RecordCustomException("Nothing returned from API", data, string.Empty);
			}
			return isGetAll ? "[]" : "{}";
		}
		return textFromServer;
	}
}
