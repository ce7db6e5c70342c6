/*
 * Runs a nickname registration screen. Submit trims the typed nick, checks its minimum length and
 * pattern, then sends it to the server. On success it raises a "registered" event with the
 * returned auth token and switches to the Game scene. Otherwise it shows an error in one shared
 * label and re-enables input. If a cloud save is flagged as available at startup, a separate panel
 * is shown, and loading from it goes straight to the game without registering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GooglePlayGames.BasicApi;
using UnityEngine.SceneManagement;
using I2.Loc;

public class LoginManager : Singleton<LoginManager> {

	public InputField nickInputField;
    public GameObject congratulations;
    public GameObject description;
    public TextMeshProUGUI errorText;
    public GameObject waitingForServerResponse;
    public Button submitButton;

    public GameObject loadingText;
    public GameObject backgroundColor;
    public GameObject loadingFromCloud;

    /// <summary>
    /// Only ShowNickError sets this, and HideError clears it, so HideError does nothing when no
    /// message is showing.
    /// </summary>
    bool isErrorTextVisible;
    /// <summary>
    /// Reset before each request and set by every server callback; CheckIfRequestTakesTooLong reads
    /// it after its delay.
    /// </summary>
    bool serverResponded;
    
    void Awake() {
        nickInputField.characterLimit = RegexConstantsAndFunction.MAX_LENGTH;

        // Editing the field or clicking submit empties the message text but leaves the label
        // active and isErrorTextVisible unchanged.
        nickInputField.onEndEdit.AddListener(delegate { errorText.text = String.Empty; });
        submitButton.onClick.AddListener(delegate {
            errorText.text = String.Empty;
            ProcessRegistrationClick();
        });

        // The cloud flag is read only here, so a flag set after Awake does not show the panel.
        if (Singleton<SaveGameCloud>.Instance.saveGameIsAvailable) {
            ShowLoadingFromCloudPanel();
        }
    }

    public void ShowLoadingFromCloudPanel () {
        backgroundColor.SetActive (false);
        loadingFromCloud.SetActive (true);
    }

    public void HideLoadingFromCloudPanel() {
        backgroundColor.SetActive(true);
        loadingFromCloud.SetActive(false);
    }

    /// <summary>
    /// The cloud data is loaded before the scene switch, which LoadGameScene defers by one frame.
    /// </summary>
    public void LoadDataFromCloud() {
    	Singleton<SaveGameCloud>.Instance.Load();
    	HideLoadingFromCloudPanel();
    	LoadGameScene();
	}
    
    public void HideError() {
        if (isErrorTextVisible) {
            errorText.gameObject.SetActive(false);
            isErrorTextVisible = false;
        }
    }
    
    void ShowNickError(string errorMessage) {
        errorText.text = errorMessage;
        errorText.gameObject.SetActive(true);
        isErrorTextVisible = true;
    }
    
    void ShowInvalidNickFormatError() {
        ShowNickError(LocalizationManager.GetTextTranslation("Nick może zawierać tylko litery i cyfry."));
    }
    
    void ShowNickIsTooShortError() {
        ShowNickError(LocalizationManager.GetTextTranslation("Nick powinien składać się przynajmniej z 3 znaków."));
    }

    void ShowNickAlreadyExistsError() {
        ShowNickError(LocalizationManager.GetTextTranslation("Ten nick jest już zajęty."));
    }

    void ShowUnknownNickError() {
        ShowNickError(LocalizationManager.GetTextTranslation("Wystąpił problem z serwerem. Spróbuj ponownie za chwilę."));
    }

    void ShowCheckYourInternetConnectionError() {
        ShowNickError(LocalizationManager.GetTextTranslation("Sprawdź czy jesteś połączony z internetem."));
    }

    void ShowConnectionError(string error) {
        ProcessBackendError(error);
    }

    /// <summary>
    /// Matches by substring, so any error text containing the nick-or-company constant shows the
    /// taken-nick message; any other text gets the generic server message.
    /// </summary>
    void ProcessBackendError(string error) {
        if (error.Contains(ApiManager.NICK_OR_COMPANY_EXISTS_ERROR)) {
            ShowNickAlreadyExistsError();
        } else {
            ShowUnknownNickError();
        }
    }

    /// <summary>
    /// The indicator appears only if 5 seconds pass with no reply. The coroutine is never stopped;
    /// it just finds the flag set, and each registration attempt starts a new one.
    /// </summary>
    IEnumerator CheckIfRequestTakesTooLong() {
        yield return new WaitForSeconds(5.0f);
        if (!serverResponded) {
            waitingForServerResponse.SetActive(true);
            waitingForServerResponse.GetComponent<Animator>().SetBool("Slow pulse", true);
        }
    }

	/// <summary>
	/// Yields one frame so the UI changes made by LoadGameScene get a frame before the scene
	/// switch.
	/// </summary>
	IEnumerator ContinueLoadingGameInNextFrame() {
        yield return null;
        SceneManager.LoadScene("Game");
    }

    public void ProcessRegistrationClick() {
        // Trimming to avoid crumbling when whitespaces are entered in place of nick
        string nick = nickInputField.text.Trim();
        // Writing the trimmed nick back makes the field show exactly what is validated and sent.
        nickInputField.text = nick;

        bool nickIsCorrect = PreValidateNick(nick);
        if (!nickIsCorrect) {
            return;
        }

        InitiateRegistration(nick);
    }

    /// <summary>
    /// Length is checked first, so a two-character nick such as "a!" reports too short rather than
    /// bad format.
    /// </summary>
    bool PreValidateNick(string nick) {
        if (nick.Length < RegexConstantsAndFunction.MIN_LENGTH) {
            ShowNickIsTooShortError();
            return false;
        }
        if (!RegexConstantsAndFunction.NameIsCorrect(nick)) {
            ShowInvalidNickFormatError();
            return false;
        }
        return true;
    }
    
    void InitiateRegistration(string nickName) {
        nickInputField.interactable = false;
        submitButton.interactable = false;
        serverResponded = false;
        StartCoroutine(CheckIfRequestTakesTooLong());
        // The three callbacks handle a parsed response, no connection, and an error string. All
        // except success re-enable the inputs; success leaves them locked while the game loads.
        ApiManager.Instance.Register(nickName, false, (JObject json) => {
            var parsed = JObject.Parse(json.ToString());
            var authToken = (string) parsed.SelectToken("auth_token");
            // A non-empty auth_token means success; otherwise the "errors" string is passed to
            // ProcessBackendError.
            if (!String.IsNullOrEmpty(authToken)) {
                EventManager.TriggerEvent("registered", nickName, authToken);
                LoadGameScene();
            } else {
                var errors = (string) parsed.SelectToken("errors");
                ProcessBackendError(errors);
                nickInputField.interactable = true;
                submitButton.interactable = true;
            }
            // Set after either branch, so the flag is true even when a game scene load has already
            // started.
            serverResponded = true;
            waitingForServerResponse.SetActive(false);

        }, () => {
            ShowCheckYourInternetConnectionError();
            serverResponded = true;
            waitingForServerResponse.SetActive(false);
            nickInputField.interactable = true;
            submitButton.interactable = true;
        }, (string error) => {
            ShowConnectionError(error);
            serverResponded = true;
            waitingForServerResponse.SetActive(false);
            nickInputField.interactable = true;
            submitButton.interactable = true;
        });
    }

    void LoadGameScene() {
        loadingText.SetActive(true);
        congratulations.SetActive(false);
        description.SetActive(false);
        errorText.gameObject.SetActive(false);
        nickInputField.gameObject.SetActive(false);
        submitButton.gameObject.SetActive(false);
        StartCoroutine(ContinueLoadingGameInNextFrame());
    }
}
