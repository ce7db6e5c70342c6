/*
 * Drives the settings panel: toggles for sound and music, language selection, exit, new game,
 * problem reporting, and loading or saving the game to the cloud. ShowPanel hands the panel to
 * PanelManager with InformationInPanel to fill it, then starts a connection check whose failure
 * disables the online buttons. A cloud action runs in stages: a yes/no question, an information
 * panel with a hidden close button, a second connection check, then SaveGameCloud. The
 * informationPanelMessage and informationCloseButton fields carry the information panel's parts to
 * the OnLoadError, OnSaveSucces and OnSaveError callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using I2.Loc;
using System.Collections.Generic;

public class SettingsPanel : Singleton<SettingsPanel>
{

    /// <summary>
    /// Null until InformationInPanel assigns them, so DisableReportProblemLoadAndSaveButtons needs
    /// that to have run first.
    /// </summary>
    private Button cloudSaveGameButton = null;
    private Button cloudLoadGameButton = null;
    private Button reportProblemButton = null;

    private GameObject informationCloseButton;

    private TextMeshProUGUI informationPanelMessage;

    public void ShowPanel(bool playSound)
    {
        // InformationInPanel fills the panel's children and ReopenPanel is passed as a further
        // callback.
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Opcje", Background.Large, Panel.Settings, playSound, Direction.Right, InformationInPanel, ReopenPanel, null, null, null, false, false);

        InternetConnectionChecker.CheckConnection(OnConnectionChecked);
    }

    private void ReopenPanel(GameObject panel)
    {
        // Closes the settings panel and shows it again without sound, which also repeats the
        // connection check.
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Settings);
        ShowPanel(false);
    }

    private void OnConnectionChecked(bool areYouConnected)
    {
        if (!areYouConnected)
        {
            // A successful check changes nothing here; the cloud buttons keep the state set in
            // InformationInPanel.
            DisableReportProblemLoadAndSaveButtons();
            NoInternetConnection.Instance.OnNoInternetConnection();
        }
    }

    private void InformationInPanel(GameObject panel)
    {
        panel.transform.Find("Exit").GetComponent<Button>().onClick.AddListener(ExitGame);

        panel.transform.Find("Your nickname").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Twój nick:") + " " + Player.Instance.nick;

        Button soundOnOffButton  = panel.transform.Find("Sound").GetComponent<Button>();
        soundOnOffButton.onClick.AddListener(ToggleSound);
        soundOnOffButton.transform.Find("Off").gameObject.SetActive(!Settings.Instance.data.isSoundOn);

        Button musicOnOffButton = panel.transform.Find("Music").GetComponent<Button>();
        musicOnOffButton.onClick.AddListener(ToggleMusic);
        musicOnOffButton.transform.Find("Off").gameObject.SetActive(!Settings.Instance.data.isMusicOn);
        
        SetLanguages(panel);

        panel.transform.Find("New game").GetComponent<Button>().onClick.AddListener(ShowNewGamePanel);
        
        reportProblemButton = panel.transform.Find("Report problem").GetComponent<Button>();
        reportProblemButton.onClick.AddListener(ShowReportProblemPanel);

        cloudLoadGameButton = panel.transform.Find("Load").GetComponent<Button>();
        cloudSaveGameButton = panel.transform.Find("Save").GetComponent<Button>();

        // Loading needs every condition saving needs, plus a cloud save being available, so Load
        // can be disabled while Save is enabled.
        cloudLoadGameButton.interactable = Application.platform == RuntimePlatform.Android && Social.localUser.authenticated && NoInternetConnection.Instance.isOnline && SaveGameCloud.Instance.saveGameIsAvailable;
        cloudSaveGameButton.interactable = Application.platform == RuntimePlatform.Android && Social.localUser.authenticated && NoInternetConnection.Instance.isOnline;

        // Each lambda captures its own flag, so one question method serves both load and save.
        cloudLoadGameButton.onClick.AddListener(()=> AreYouSureQuestion(true));
        cloudSaveGameButton.onClick.AddListener(() => AreYouSureQuestion(false));

    }
    private void AreYouSureQuestion(bool load)
    {
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.VerySmall, Panel.LoadSaveFromCloudQuestion, false, null, LoadSave, null, null, null, null, false, false);

        void LoadSave(GameObject panel)
        {
            // The full sentence is assembled before translation and used as the lookup key.
            panel.transform.Find("Question").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Czy na pewno chcesz " + (load ? "wczytać" : "zapisać") + " dane z chmury?");
            panel.transform.Find("Yes").GetComponent<Button>().onClick.AddListener(ShowInformationBackground);
            panel.transform.Find("No").GetComponent<Button>().onClick.AddListener(CloseQuestion);

            void ShowInformationBackground()
            {
                // The question panel closes before the information panel opens, so only one of
                // them is shown during the operation.
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.LoadSaveFromCloudQuestion);

                ShowInformationPanel("Trwa " + (load ? "wczytywanie" : "zapisywanie") + "...");

                // Connectivity is checked again right before the cloud call, since it may have
                // changed after the settings panel opened.
                InternetConnectionChecker.CheckConnection(OnLoadSaveConnectionChecked);
            }

            void OnLoadSaveConnectionChecked(bool areYouConnected)
            {
                if (areYouConnected)
                    StartLoadSaveAction();
                else
                    OnNoInternetConnection();
            }
        }

        void StartLoadSaveAction()
        {
            // Load is called on the instance while Save is called on the type.
            if (load)
                SaveGameCloud.Instance.Load();
            else
                SaveGameCloud.Save();
        }
    }

    private static void CloseQuestion()
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.LoadSaveFromCloudQuestion);
    }

    private void ShowInformationPanel(string message)
    {
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.SmallRectangular, Panel.SaveGameCloudInformation, false, null, CreateInformationPanel, null, null, null, null, false, false);

        // Stores the message text and the close button in fields so the result callbacks can
        // update this panel later.
        void CreateInformationPanel(GameObject panel)
        {
            informationPanelMessage = panel.transform.Find("Information").GetComponent<TextMeshProUGUI>();
            informationPanelMessage.text = LocalizationManager.GetTextTranslation(message);

            informationCloseButton = Singleton<PanelManager>.Instance.GetCloseButton(Panel.SaveGameCloudInformation).gameObject;
            // The close button stays hidden until a result callback shows it.
            informationCloseButton.SetActive(false);
        }
    }

    private void OnNoInternetConnection()
    {
        // The information panel closes before the shared no-connection handling runs.
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.SaveGameCloudInformation);
        NoInternetConnection.Instance.OnNoInternetConnection();

        DisableReportProblemLoadAndSaveButtons();
    }

    private void ShowCloseButtonInInformationBackground()
    {
        informationCloseButton.SetActive(true);
    }
    /// <summary>
    /// Updates the message only while the settings panel is visible; the save callbacks do not
    /// check this.
    /// </summary>
    public void OnLoadError()
    {
        if(Singleton<PanelManager>.Instance.IsPanelVisible(Panel.Settings))
        {
            ShowCloseButtonInInformationBackground();
            informationPanelMessage.text = LocalizationManager.GetTextTranslation("Nie udało się wczytać stanu gry");
        }
    }
    /// <summary>
    /// Expects ShowInformationPanel to have filled informationPanelMessage and
    /// informationCloseButton first.
    /// </summary>
    public void OnSaveSucces()
    {
        ShowCloseButtonInInformationBackground();
        informationPanelMessage.text = LocalizationManager.GetTextTranslation("Stan gry został nadpisany poprawnie");
    }
    public void OnSaveError()
    {
        ShowCloseButtonInInformationBackground();
        informationPanelMessage.text = LocalizationManager.GetTextTranslation("Nie udało się nadpisać stanu gry");
    }
    public void DisableReportProblemLoadAndSaveButtons()
    {
        cloudSaveGameButton.interactable = false;
        cloudLoadGameButton.interactable = false;
        reportProblemButton.interactable = false;
    }

    private static void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// The Off marker is set only while the panel is being filled, so the refresh request is what
    /// lets it follow the new value.
    /// </summary>
    private static void ToggleSound()
    {
        Settings.Instance.ToggleSound();
        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.Settings);
    }

    private static void ToggleMusic()
    {
        Settings.Instance.ToggleMusic();
        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.Settings);
    }

    private static void ShowNewGamePanel()
    {
        Singleton<BankruptcyPanel>.Instance.Show();
    }

    private static void ShowReportProblemPanel()
    {
        Singleton<ReportProblem>.Instance.ShowPanel();
    }

    private void SetLanguages(GameObject panel)
    {
        GameObject languages = panel.transform.Find("Languages container").gameObject;
        // Entries are matched to the container's children by position, so the container needs at
        // least as many children as there are languages, or GetChild throws.
        int i = 0;

        foreach (KeyValuePair<SystemLanguage, Language> language in Settings.Instance.languages)
        {
            bool isSelected = Settings.Instance.selectedLanguage == language.Key;

            GameObject entry = languages.transform.GetChild(i++).gameObject;

            entry.transform.Find("Background").GetComponent<Image>().enabled = isSelected;
            entry.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = language.Value.name;
            entry.transform.Find("Flag").GetComponent<Image>().sprite = Flags.Instance.GetCountryFlag(language.Value.countryCode);

            // The selected language gets no listener, so clicking it does nothing.
            if (!isSelected)
                entry.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Each iteration's foreach variable is captured separately, so every listener
                    // sets its own language.
                    Settings.Instance.SetSelectedLanguage(language.Key);
                    Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.Settings);
                });
        }
    }

    /// <summary>
    /// Opens the panel with its sound.
    /// </summary>
    public void ShowPanel()
    {
        ShowPanel(true);
    }
}
