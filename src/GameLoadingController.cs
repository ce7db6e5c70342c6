/*
 * Picks the first scene to open once the save game has loaded. While enabled, it waits for the
 * "saveGameLoadingCompleted" event. With no stored nick and no old data, it opens Register. With
 * no nick but old data, it imports that data, registers the imported nick, commits the save and
 * opens Game. Otherwise it asks for the server time and opens Game after that.
 */
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class GameLoadingController : MonoBehaviour
{
    private void Start()
    {
        Testing.OnGameWasStarted();
    }
    
    private void OnEnable()
    {
        // This is paired with the removal in OnDisable, so a disabled controller no longer reacts
        // to the event.
        EventManager.AddListener("saveGameLoadingCompleted", OnSaveGameLoaded);
    }

    private void OnDisable()
    {
        EventManager.RemoveListener("saveGameLoadingCompleted", OnSaveGameLoaded);
    }

    private void OnSaveGameLoaded()
    {
        string nick = SaveGame.GetString("nick", null);
        string authToken = SaveGame.GetString("authToken", null);

        // A save counts as existing only when the stored nick is non-empty.
        bool saveGameExists = !string.IsNullOrEmpty(nick);
        bool oldDataImportAvailable = ImportData.IsOldDataAvailable();

        if (!saveGameExists && !oldDataImportAvailable)
        {
            SceneManager.LoadScene("Register");
            return;
        }

        if (!saveGameExists && oldDataImportAvailable)
        {
            // load data from old game version
            ImportData.LoadOldData(OnOldDataImportDone);
            return;
        }
        
        Singleton<ApiManager>.Instance.SetServerTime(OnServerTimeReceived);
    }

    private void OnOldDataImportDone()
    {
        // Whichever callback runs, the save is committed and Game is loaded. Only the first
        // callback also stores a non-empty auth_token, passed through XORCipher.Encrypt.
        Singleton<ApiManager>.Instance.Register(PlayerPrefs.GetString(ImportData.nick), true,
            delegate(JObject json)
            {
                JObject response = JObject.Parse(json.ToString());
                string authToken = (string) response.SelectToken("auth_token");

                if (!string.IsNullOrEmpty(authToken))
                    Singleton<ApiManager>.Instance.SetAuthToken(XORCipher.Encrypt(authToken));

                Singleton<SaveGame>.Instance.ForceInstantCommit();
                StartCoroutine(LoadGameSceneInNextFrame());
            }, delegate
            {
                // on success
                Singleton<SaveGame>.Instance.ForceInstantCommit();
                StartCoroutine(LoadGameSceneInNextFrame());
            }, delegate(string s)
            {
                Singleton<SaveGame>.Instance.ForceInstantCommit();
                StartCoroutine(LoadGameSceneInNextFrame());
            });
    }

    [System.Diagnostics.DebuggerHidden]
    private IEnumerator LoadGameSceneInNextFrame()
    {
        // Waiting one frame moves the scene load out of the callback that started this coroutine.
        yield return null;
        SceneManager.LoadScene("Game");
    }

    private void OnServerTimeReceived()
    {
        StartCoroutine(LoadGameSceneInNextFrame());
    }
}
