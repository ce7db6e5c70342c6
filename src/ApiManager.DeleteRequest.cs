/*
 * Sends authenticated PUT and DELETE requests as coroutines. Each one builds a UnityWebRequest,
 * passes it to UpdateRequest, optionally starts CheckIfRequestTakesTooLong beside it, and adds a
 * bearer header from the decrypted authToken. It then waits the test delay if that is on, sends
 * the request, and passes the finished request and the callbacks to HandleResult.
 */
using System.Collections;
using System.Text;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;



public partial class ApiManager : Singleton<ApiManager> {
	IEnumerator PerformPutRequest(string _dataToPut, string apiAddress,
		bool checkIfTooLong, UnityAction successAction = null,
		UnityAction errorAction = null, UnityAction finalAction = null) {
		byte[] dataToPut = Encoding.UTF8.GetBytes(_dataToPut);

		UnityWebRequest webRequest = UnityWebRequest.Put(apiAddress, _dataToPut);
		UpdateRequest(webRequest, false);
		if (checkIfTooLong) StartCoroutine(CheckIfRequestTakesTooLong(webRequest));
		webRequest.SetRequestHeader("Authorization", "Bearer " + XORCipher.Decrypt(authToken));

		// The body is attached again as raw UTF-8 bytes with a JSON content type, which replaces
		// the upload handler that UnityWebRequest.Put created.
		UploadHandler uploadHandler = new UploadHandlerRaw(dataToPut);
		uploadHandler.contentType = "application/json";

		webRequest.uploadHandler = uploadHandler;

		// The request is sent only after this delay.
		if (Testing.isDelayForApiOn) yield return new WaitForSeconds(Testing.apiDelay);
		yield return webRequest.SendWebRequest();
		HandleResult(webRequest, successAction, errorAction, finalAction);

	}

	#pragma warning disable 0618
	/// <summary>
	/// Unlike the PUT coroutine, this one is public and sends no body.
	/// </summary>
	public IEnumerator PerformDeleteRequest(string apiAddress,
		bool checkIfTooLong, UnityAction successAction = null,
		UnityAction errorAction = null, UnityAction finalAction = null) {
		var webRequest = UnityWebRequest.Delete(apiAddress);
		UpdateRequest(webRequest, false);
		if (checkIfTooLong) StartCoroutine(CheckIfRequestTakesTooLong(webRequest));
		webRequest.SetRequestHeader("Authorization", "Bearer " + XORCipher.Decrypt(authToken));

		if (Testing.isDelayForApiOn) yield return new WaitForSeconds(Testing.apiDelay);
		yield return webRequest.SendWebRequest();
		HandleResult(webRequest, successAction, errorAction, finalAction);
	}
	#pragma warning restore 0618
}
