/*
 * Builds, sends and interprets the game's HTTP calls to its backend as Unity coroutines on the
 * ApiManager singleton. Each public method packs its arguments into JSON or a URL and starts a
 * Get, Post, Put or Delete coroutine. The coroutine hands the finished UnityWebRequest to one of
 * the HandleResult overloads, which picks one callback: success, no connection or server error.
 * Post waits for an auth token before sending, except for registration, so most calls stay queued
 * until registration or load has stored a token through SetAuthToken.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public partial class ApiManager : Singleton<ApiManager> {
    /// <summary>
    /// Outcomes are checked in a fixed order: network failure, then server error, then success. A
    /// network error equal to requestTimeOutErrorString is not sent to the connection check and
    /// falls through to the status-code test. If that test passes, the body is parsed as an object
    /// after UpdateRequestDownloadHandlerText, so malformed text throws from JObject.Parse.
    /// </summary>
    private void HandleResult(UnityWebRequest request, UnityAction<JObject> successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        // The waiting panel is hidden, keyed by the request URL, only while the Game scene is
        // active.
        if(SceneManager.GetActiveScene().name == Scenes.Game)
            Loading.Instance.TryToHideWaitingForServerResponsePanel(request.url);

        if(request.isNetworkError && request.error != requestTimeOutErrorString) {
            CheckInternetConnectionToHandleResult(serverErrorAction, noConnectionAction);
            return;
        }
        if(IsServerError(request.responseCode)) {
            serverErrorAction?.Invoke();
            return;
        }
        string downloadHandlerText = UpdateRequestDownloadHandlerText(request.downloadHandler.text, request, false);
        JObject dataJSON = JObject.Parse(downloadHandlerText);
        successAction(dataJSON);
    }

    /// <summary>
    /// Same flow as the JObject overload, but the body is parsed as a JSON array and passes true to
    /// UpdateRequestDownloadHandlerText.
    /// </summary>
    private void HandleResult(UnityWebRequest request, UnityAction<JArray> successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Scenes.Game)
            Loading.Instance.TryToHideWaitingForServerResponsePanel(request.url);

        if(request.isNetworkError && request.error != requestTimeOutErrorString) {
            CheckInternetConnectionToHandleResult(serverErrorAction, noConnectionAction);
            return;
        }
        if(IsServerError(request.responseCode)) {
            serverErrorAction?.Invoke();
            return;
        }
        string downloadHandlerText = UpdateRequestDownloadHandlerText(request.downloadHandler.text, request, true);
        JArray dataJSON = JArray.Parse(downloadHandlerText);
        successAction(dataJSON);
    }

    /// <summary>
    /// Variant for callers whose error callback takes a string: on a server error it receives the
    /// raw response body. On success the raw text is parsed directly, without
    /// UpdateRequestDownloadHandlerText.
    /// </summary>
    private void HandleResult(UnityWebRequest request, UnityAction<JObject> successAction, UnityAction noConnectionAction, UnityAction<string> serverErrorAction) {
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Scenes.Game)
            Loading.Instance.TryToHideWaitingForServerResponsePanel(request.url);

        if(request.isNetworkError && request.error != requestTimeOutErrorString) {
            CheckInternetConnectionToHandleResult(request, serverErrorAction, noConnectionAction);
            return;
        }
        if(IsServerError(request.responseCode)) {
            serverErrorAction?.Invoke(request.downloadHandler.text);
            return;
        }
        JObject dataJSON = JObject.Parse(request.downloadHandler.text);
        successAction(dataJSON);
    }

    /// <summary>
    /// The field holds the value that Post later passes through XORCipher.Decrypt for the
    /// Authorization header. It is also persisted so a later load can restore it.
    /// </summary>
    public void SetAuthToken(string authToken) {
        this.authToken = authToken;
        SaveGame.SaveString("authToken", authToken, false);
    }

    /// <summary>
    /// Fetches the time endpoint. shouldUseShortTimeout is passed through to Get as its last
    /// argument.
    /// </summary>
    public void GetTime(UnityAction<JObject> successAction, UnityAction noConnectionAction = null, UnityAction serverErrorAction = null, bool shouldUseShortTimeout = false) {
        IEnumerator get_time_enumerator = Get(ApiUrls.time, successAction, noConnectionAction, serverErrorAction, false, false, shouldUseShortTimeout);
        StartCoroutine(get_time_enumerator);
    }

    /// <summary>
    /// These event names and handlers must match the ones registered elsewhere, or the listeners
    /// stay attached after the object is disabled.
    /// </summary>
    private void OnDisable() {
        EventManager.RemoveListener("saveGameLoadingCompleted", Load);
        EventManager.RemoveListener<string, string>("registered", OnRegistered);
    }

    public void SavePlayersCountryCode(string countryCode, UnityAction successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        JObject data = new JObject { { "country_code", countryCode } };

        // The final argument is true only when a server-error callback was supplied.
        IEnumerator save_players_country_code_enumerator = Put(ApiUrls.GetOrSetPlayerData(Player.Instance.nick), data.ToString(Formatting.None), successAction, noConnectionAction, serverErrorAction, serverErrorAction != null);
        StartCoroutine(save_players_country_code_enumerator);
    }

    public void GetRefund(UnityAction<JObject> successAction) {
        IEnumerator get_refund_enumerator = Get(ApiUrls.GetRefund(), successAction, null, null, false, true, false);
        StartCoroutine(get_refund_enumerator);
    }

    /// <summary>
    /// Updates the company named by Player.Instance.company, so that value must be set before
    /// calling.
    /// </summary>
    public void SetCompanyPrestige(int prestige, UnityAction successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        JObject data = new JObject { { "prestige", prestige } };

        IEnumerator company_points_enumerator = Put(ApiUrls.GetOrModifyCompany(Player.Instance.company), data.ToString(Formatting.None), successAction, noConnectionAction, serverErrorAction, true);
        StartCoroutine(company_points_enumerator);
    }

    public void GetCompanyChatMessages(UnityAction<JObject> successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        IEnumerator enumerator = Get(ApiUrls.GetOrAddCompanyChatMessage(), successAction, noConnectionAction, serverErrorAction, true, false, false);
        StartCoroutine(enumerator);
    }

    public void GetVotes(UnityAction<JObject> successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        IEnumerator get_votes_enumerator = Get(ApiUrls.GetAddOrDeleteVote(), successAction, noConnectionAction, serverErrorAction, false, true, false);
        StartCoroutine(get_votes_enumerator);
    }

    /// <summary>
    /// The migration flag is sent as the integer 1 or 0, not as a JSON boolean. Errors reach
    /// serverErrorAction as a string.
    /// </summary>
    public void Register(string nick, bool migration, UnityAction<JObject> successAction, UnityAction noConnectionAction, UnityAction<string> serverErrorAction = null) {
        JObject data = new JObject {
                {"nick", nick},
                {"migration", migration ? 1 : 0},
            };

        IEnumerator register_enumerator = Post(ApiUrls.register, data, successAction, noConnectionAction, serverErrorAction);
        StartCoroutine(register_enumerator);
    }

    [System.Diagnostics.DebuggerHidden]
    private IEnumerator Post(string url, string data, UnityAction successAction, UnityAction noConnectionAction, UnityAction<string> serverErrorAction, bool showCriticalConnectionStatus = true) {
        // Blocks every POST except registration until a token exists, so a request made before
        // login is held rather than sent without authorization.
        yield return new WaitUntil(() => HasToken() || url == ApiUrls.register);
        // Yields on the inner coroutine, so this wrapper ends only after HandleResult has invoked
        // a callback.
        yield return StartCoroutine(Post(url, data, response => {
            UnityWebRequest request = (UnityWebRequest)response;
            HandleResult(request, successAction, noConnectionAction, serverErrorAction);
        }, showCriticalConnectionStatus));
    }

    /// <summary>
    /// Low-level POST: sends data as a UTF-8 JSON body and always calls onResponse with the
    /// finished request, whether it succeeded or failed. Classifying the outcome is left to the
    /// caller.
    /// </summary>
    private IEnumerator Post(string url, string data, UnityAction<object> onResponse, bool showCriticalConnectionStatus) {
        UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);
        request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        // The Authorization header is added only when a token is present; registration requests go
        // out without it.
        if(HasToken())
            request.SetRequestHeader("Authorization", "Bearer " + XORCipher.Decrypt(authToken));
        // Applied after the headers are set and before the request is sent.
        UpdateRequest(request);
        // Runs alongside the send, not before it, so it can watch the request while it is still in
        // flight.
        if(showCriticalConnectionStatus)
            StartCoroutine(CheckIfRequestTakesTooLong(request));
        // Artificial latency for testing, inserted before the request is actually sent.
        if(Testing.isDelayForApiOn)
            yield return new WaitForSeconds(Testing.apiDelay);
        yield return request.SendWebRequest();
        onResponse(request);
    }

    public void GetCompanyDetails(string compName, UnityAction<JObject> successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        IEnumerator get_company_details_enumerator = Get(ApiUrls.GetOrModifyCompany(compName), successAction, noConnectionAction, serverErrorAction, true, false, false);
        StartCoroutine(get_company_details_enumerator);
    }

    /// <summary>
    /// The upgrade level decides the verb. Levels up to 2 POST a new upgrade record to the
    /// collection URL. Higher levels PUT to the URL for that upgrade name. For example, level 1
    /// goes to GetOrAddCompanyUpgrade, while level 3 goes to UpdateCompanyUpgrade(upgradeName).
    /// Neither branch reports success to the caller.
    /// </summary>
    public void SaveCompanyUpgrade(int upgradeLevel, string upgradeName, int pointsToSubtract, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        if(upgradeLevel <= 2) {
            // The POST body wraps a single upgrade in a list together with the points to subtract.
            // The PUT body uses flat upgrade_name and upgrade_level fields instead.
            CompanyUpgradeContainerJSON container = new CompanyUpgradeContainerJSON {
                upgrades = new List<CompanyUpgradeJSON> { new CompanyUpgradeJSON { name = upgradeName, level = upgradeLevel } },
                company_points_to_subtract = pointsToSubtract
            };

            IEnumerator create_upgrade_enumerator = Post(ApiUrls.GetOrAddCompanyUpgrade(), JsonConvert.SerializeObject(container), null, noConnectionAction, serverErrorAction, true, true);
            StartCoroutine(create_upgrade_enumerator);
        } else {
            JObject data = new JObject {
                {"upgrade_name", upgradeName},
                {"upgrade_level", upgradeLevel},
                {"company_points_to_subtract", pointsToSubtract},
            };

            IEnumerator update_upgrade_enumerator = Put(ApiUrls.UpdateCompanyUpgrade(upgradeName), data.ToString(Formatting.None), null, noConnectionAction, serverErrorAction, true);
            StartCoroutine(update_upgrade_enumerator);
        }
    }

    /// <summary>
    /// Overload for calls with no response payload: the body is never read, and a null success
    /// callback is allowed.
    /// </summary>
    private void HandleResult(UnityWebRequest request, UnityAction successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Scenes.Game)
            Loading.Instance.TryToHideWaitingForServerResponsePanel(request.url);

        // As in the other overloads, timeout errors skip the connection check and go on to the
        // status-code test.
        if(request.isNetworkError && request.error != requestTimeOutErrorString) {
            CheckInternetConnectionToHandleResult(serverErrorAction, noConnectionAction);
            return;
        }
        if(IsServerError(request.responseCode)) {
            serverErrorAction?.Invoke();
            return;
        }
        successAction?.Invoke();
    }

    /// <summary>
    /// Has no failure callbacks, so a failed lookup leaves the caller without any callback.
    /// </summary>
    public void GetPlayersCompany(string playerNick, UnityAction<JObject> successAction) {
        IEnumerator get_players_company_enumerator = Get(ApiUrls.GetOrSetPlayerData(playerNick), successAction, null, null, false, true, false);
        StartCoroutine(get_players_company_enumerator);
    }

    public void GetFansBattleResults(UnityAction<JArray> successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        // Uses Get's default values for its remaining parameters.
        IEnumerator get_fans_battle_results_enumerator = Get(ApiUrls.GetFansBattleResults(), successAction, noConnectionAction, serverErrorAction);
        StartCoroutine(get_fans_battle_results_enumerator);
    }

    public void GetNumberOfChatMessages(UnityAction<JObject> successAction) {
        IEnumerator get_number_of_all_messages_enumerator = Get(ApiUrls.GetNumberOfChatMessages(), successAction, null, null, false, false, false);
        StartCoroutine(get_number_of_all_messages_enumerator);
    }

    /// <summary>
    /// Deletes through the same vote URL that GetVotes and AddVote use; failures are not reported.
    /// </summary>
    public void DeleteVotes(UnityAction successAction) {
        IEnumerator delete_votes_enumerator = Delete(ApiUrls.GetAddOrDeleteVote(), successAction, null, null);
        StartCoroutine(delete_votes_enumerator);
    }

    public void SetMiniGameResult(int gameScore, UnityAction successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        JObject data = new JObject { { "score", gameScore } };

        // The score is saved for the company in Player.Instance.company, not for the individual
        // player.
        IEnumerator save_result_enumerator = Post(ApiUrls.SetMiniGameResults(Player.Instance.company), data.ToString(Formatting.None), successAction, noConnectionAction, serverErrorAction, true, true);
        StartCoroutine(save_result_enumerator);
    }

    public void SetCompanyDescription(string compName, string description, UnityAction successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        JObject data = new JObject { { "description", description } };

        IEnumerator set_company_description_enumerator = Put(ApiUrls.GetOrModifyCompany(compName), data.ToString(Formatting.None), successAction, noConnectionAction, serverErrorAction, true);
        StartCoroutine(set_company_description_enumerator);
    }

    public void AddPlayerBankruptcy(UnityAction successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        // The bankrupt player is always the current Player.Instance.nick; no other nick can be
        // passed.
        JObject data = new JObject { { "nick", Player.Instance.nick } };

        IEnumerator add_bankruptcy_enumerator = Post(ApiUrls.GetOrAddBankruptPlayer(), data.ToString(Formatting.None), successAction, noConnectionAction, serverErrorAction, true, true);
        StartCoroutine(add_bankruptcy_enumerator);
    }

    public void SaveCompanyChatMessage(string message, UnityAction successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        // The message text is sent under the key "hash" exactly as given.
        JObject data = new JObject { { "hash", message } };

        IEnumerator save_chat_message_enumerator = Post(ApiUrls.GetOrAddCompanyChatMessage(), data.ToString(Formatting.None), successAction, noConnectionAction, serverErrorAction, true, true);
        StartCoroutine(save_chat_message_enumerator);
    }

    /// <summary>
    /// Appends each dictionary entry as a query parameter: the first gets "?" and each later one
    /// "&amp;". Values are URL-escaped as UTF-8, but keys are appended as they are. For example,
    /// "a" with {page:"2", q:"abc"} gives "a?page=2&amp;q=abc". A null or empty dictionary returns
    /// the URL unchanged. Parameter order follows the dictionary's enumeration order.
    /// </summary>
    public string GetUrlWithArguments(string url, Dictionary<string, string> args) {
        int counter = 0;
        StringBuilder finalUrl = new StringBuilder(url);
        if(args != null && args.Count > 0) {
            foreach(KeyValuePair<string, string> entry in args) {
                counter++;
                finalUrl.Append(counter == 1 ? "?" : "&");
                finalUrl.Append(entry.Key + "=" + WWW.EscapeURL(entry.Value, Encoding.UTF8));
            }
        }
        return finalUrl.ToString();
    }

    public void AddVote(string vote, UnityAction successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        JObject data = new JObject { { "vote", vote } };

        IEnumerator add_vote_enumerator = Post(ApiUrls.GetAddOrDeleteVote(), data.ToString(Formatting.None), successAction, noConnectionAction, serverErrorAction, true, true);
        StartCoroutine(add_vote_enumerator);
    }

    public void SetCompanyPasswordHash(string password, UnityAction successAction, UnityAction noConnectionAction, UnityAction serverErrorAction) {
        // The argument is stored as password_hash exactly as received; no hashing happens in this
        // method.
        JObject data = new JObject { { "password_hash", password } };

        IEnumerator set_password_hash_enumerator = Put(ApiUrls.GetOrSetCompanyPasswordHash(Player.Instance.company), data.ToString(Formatting.None), successAction, noConnectionAction, serverErrorAction, true);
        StartCoroutine(set_password_hash_enumerator);
    }
}
