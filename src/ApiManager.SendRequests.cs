/*
 * Sends GET and POST web requests as coroutines on a single persistent ApiManager object and hands
 * each response to callbacks. Each public Send method only starts a coroutine, so it returns
 * before the request finishes. Each coroutine follows the same order: build the request, call
 * UpdateRequest with the token flag, start the CheckIfRequestTakesTooLong watcher, optionally wait
 * for the test delay, send, then pass the request and callbacks to HandleResult.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;
using UnityEngine.Events;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class ApiManager : Singleton<ApiManager>
{
    #region singleton

    /// <summary>
    /// Keeps the first ApiManager across scene loads and destroys any later duplicate object, so
    /// the coroutines below always run on one surviving object.
    /// </summary>
    void Awake()
    {
        if (!instance)
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        }
        else if (this != instance)
        {
            Destroy(this.gameObject);
        }
    }

    #endregion
    /// <summary>
    /// Hidden in the Inspector but still public, so other code can read and assign it at runtime.
    /// </summary>
    [HideInInspector] public string connectionToken;

    #region API CALLS

    /// <summary>
    /// Passes false as the token flag; use the overload below to choose the flag.
    /// </summary>
    public void SendGetRequest(string url,
                                            UnityAction<JObject> onSuccess,
                                            UnityAction onFail,
                                              UnityAction onFinished=null)
    {
        // Do not update connection token
        StartCoroutine(GetRequest(url, false, onSuccess, onFail, onFinished));
    }

    public void SendGetRequest(string url,
                                bool needsToken,
                                UnityAction<JObject> onSuccess,
                                UnityAction onFail,
                                UnityAction onFinished = null)
    {
        StartCoroutine(GetRequest(url, needsToken, onSuccess, onFail, onFinished));
    }

    /// <summary>
    /// The same as the overload above with the token flag fixed to true.
    /// </summary>
    public void SendGetRequestAndUpdateToken(string url,
                                            UnityAction<JObject> onSuccess,
                                            UnityAction onFail,
                                              UnityAction onFinished = null)
    {
        StartCoroutine(GetRequest(url, true, onSuccess, onFail, onFinished));
    }

    public void SendPostRequest(string url,
                                 JObject bodyJson,
                                UnityAction<JObject> onSuccess,
                                UnityAction onFail,
                                 UnityAction onFinished = null)
    {
        StartCoroutine(PostRequest(url, bodyJson, false, onSuccess, onFail, onFinished));
    }

    public void SendPostRequest(string url, JObject bodyJson,
                                bool needsToken,
                                UnityAction<JObject> onSuccess,
                                UnityAction onFail,
                                UnityAction onFinished = null)
    {
        StartCoroutine(PostRequest(url, bodyJson, needsToken, onSuccess, onFail, onFinished));
    }

    /// <summary>
    /// Use this when the response body is a top-level JSON array rather than an object; the array
    /// version of HandleResult is picked by the JArray callback type.
    /// </summary>
    public void SendGetRequestForArrays(string url,
                                        UnityAction<JArray> onSuccess,
                                        UnityAction onFail=null,
                                        UnityAction onFinished=null)
    {
        StartCoroutine(GetVectorRequest(url, onSuccess, onFail, onFinished));
    }

    #endregion

    #region VECTOR GET

    IEnumerator GetVectorRequest(string url, UnityAction<JArray> onSuccess, UnityAction onFail, UnityAction onFinished)
    {
        UnityWebRequest www = UnityWebRequest.Get(url);
        // Array requests always pass false as the token flag; there is no overload to change it.
        UpdateRequest(www, false);
        // Started before the optional delay, so the watcher runs alongside the delay and the send.
        StartCoroutine(CheckIfRequestTakesTooLong(www));

        // 10s test purposes
        if (Testing.isDelayForApiOn)
        {
            yield return new WaitForSeconds(Testing.apiDelay); //wont make any difference
        }

        yield return www.SendWebRequest();

        HandleResult(www, onSuccess, onFail, onFinished);
    }
    #endregion
    #region GET

    // !! On API when sending JToken.Parse(www.downloadHandler.text) make sure the data sended from a JObject with a list inside.
    // Cannot deserialise if it's not a JObject type, even if we have a JSON text. Use SendGetRequestForArrays for this case !! //
    IEnumerator GetRequest(string url, bool needsToken, UnityAction<Newtonsoft.Json.Linq.JObject> onSuccess, UnityAction onFail, UnityAction onFinished)
    {
        UnityWebRequest www = UnityWebRequest.Get(url);
        UpdateRequest(www, needsToken);
        StartCoroutine(CheckIfRequestTakesTooLong(www));

        // 10s test purposes
        if (Testing.isDelayForApiOn)
        {
            yield return new WaitForSeconds(Testing.apiDelay); //wont make any difference
        }

        yield return www.SendWebRequest();

        HandleResult(www, onSuccess, onFail, onFinished);
    }

    #endregion

    IEnumerator PostRequest(string urlAdress, JObject bodyJson, bool needsToken, UnityAction<Newtonsoft.Json.Linq.JObject> onSuccess, UnityAction onFail, UnityAction onFinished)
    {
        // Formatting.None writes compact JSON, for example {"a":1} with no whitespace.
        var body = bodyJson.ToString(Formatting.None, null); // convert JToken to string
        var bodyRaw = Encoding.UTF8.GetBytes(body);
        // The upload handler created here is replaced further down, so the raw JSON bytes are what
        // actually get sent.
        UnityWebRequest www = UnityWebRequest.Post(urlAdress, body);
        UpdateRequest(www, needsToken);
        StartCoroutine(CheckIfRequestTakesTooLong(www));

        UploadHandlerRaw requestUploadHandler;

        requestUploadHandler = new UploadHandlerRaw(bodyRaw);
        requestUploadHandler.contentType = "application/json";
        // This must be set before SendWebRequest; setting it afterwards would not change the
        // request that has already started.
        www.uploadHandler = requestUploadHandler;
        // 10s test purposes
        if (Testing.isDelayForApiOn)
        {
            yield return new WaitForSeconds(Testing.apiDelay); //wont make any difference
        }

        yield return www.SendWebRequest();

        HandleResult(www, onSuccess, onFail, onFinished);
    }
}
