/*
 * Coroutines that POST a JSON body to a URL and hand the finished request to HandleResult with the
 * caller's callbacks. Each builds the request, replaces its upload handler with the raw UTF-8
 * bytes marked as JSON, waits an optional testing delay, then sends.
 */
using System.Collections;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public partial class ApiManager : Singleton<ApiManager> {

    /// <summary>
    /// Serializes the JObject compactly, with no whitespace, before sending; no Authorization
    /// header is set here.
    /// </summary>
    public IEnumerator SetOfflineAction(JObject request, string url, UnityAction<JObject> onGetResult, UnityAction onRequestTooLong = null, UnityAction<string> onError = null) {
        string jsonData = request.ToString(Formatting.None);
        byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);
        UnityWebRequest r = UnityWebRequest.Post(url, jsonData);
        UpdateRequest(r, true);
        StartCoroutine(CheckIfRequestTakesTooLong(r));
        UploadHandlerRaw uh = new UploadHandlerRaw(bodyRaw);
        uh.contentType = "application/json";
        // The raw handler makes the exact JSON bytes the body, in place of the string body set by
        // Post.
        r.uploadHandler = uh;
        if (Testing.isDelayForApiOn)
            yield return new WaitForSeconds(Testing.apiDelay);
        yield return r.SendWebRequest();
        HandleResult(r, onGetResult, onRequestTooLong, onError);
    }

    public IEnumerator SendJsonAction(string jsonData, string url, bool checkIfTooLong, UnityAction onGetResult, UnityAction onRequestTooLong = null, UnityAction<string> onError = null) {
        byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonData);
        UnityWebRequest r = UnityWebRequest.Post(url, jsonData);
        UpdateRequest(r, false);
        // The overtime watcher runs only when requested.
        if (checkIfTooLong)
            StartCoroutine(CheckIfRequestTakesTooLong(r));
        // The stored token is decrypted on each call to build the Bearer header.
        r.SetRequestHeader("Authorization", "Bearer " + XORCipher.Decrypt(authToken));
        UploadHandlerRaw uh = new UploadHandlerRaw(bodyRaw);
        uh.contentType = "application/json";
        r.uploadHandler = uh;
        if (Testing.isDelayForApiOn)
            yield return new WaitForSeconds(Testing.apiDelay);
        yield return r.SendWebRequest();
        HandleResult(r, onGetResult, onRequestTooLong, onError);
    }

}
