/*
 * Lets the player send a problem report from a settings panel, and files automatic reports for
 * known problems. ShowPanel has the panel manager build the panel and passes SetupPanel as its
 * callback, which finds the input fields and buttons and wires them up. SendReport sends the text
 * together with the save data. ReportKnownProblem reads reportProblemData, which is assigned only
 * in Start.
 */
using Fabric.Crashlytics;
using UnityEngine;
using UnityEngine.UI;

public class ReportProblem : Singleton<ReportProblem>
{
    private InputField emailInputField;
    private InputField descriptionInputField;
    private Button _button;
    
    private ReportProblemData reportProblemData;

    public void ShowPanel()
    {
        Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "Opcje", Background.Large, Panel.ReportProblem, false, null, SetupPanel, null, null, null, null, false, false);
    }

    private void SetupPanel(GameObject panel)
    {
        emailInputField = panel.transform.Find("Email InputField").GetComponent<InputField>();
        descriptionInputField = panel.transform.Find("Description InputField").GetComponent<InputField>();
        descriptionInputField.onEndEdit.AddListener(OnDescriptionEndEdit);
        _button = panel.transform.Find("Report problem").GetComponent<Button>();
        _button.onClick.AddListener(SendReport);
        panel.transform.Find("Back").GetComponent<Button>().onClick.AddListener(() => Singleton<PanelManager>.Instance.TryToClosePanel(Panel.ReportProblem));
    }

    private void OnDescriptionEndEdit(string text)
    {
        // The send button is enabled only if the description is non-empty when editing ends.
        // Clearing the text and leaving the field disables it again.
        _button.interactable = text.Length > 0;
    }

    private void SendReport()
    {
        // Hides the panel contents and keeps only its background while the request is pending.
        Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(base.gameObject);
        string report = descriptionInputField.text + " " + emailInputField.text + " " + SystemInfo.operatingSystem + " " + SystemInfo.deviceModel + " Version: " + Application.version;
        // Three callbacks follow, in order. The first shows the result panel with true. The second
        // closes this panel, reports no connection and disables the settings buttons. The third
        // shows the result panel with false.
        Singleton<ApiManager>.Instance.AddErrorReport(report, SaveGame.GetSaveGameData(), () => Singleton<ReportProblemResultPanel>.Instance.ShowPanel(true), delegate
        {
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.ReportProblem);
            Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
            Singleton<SettingsPanel>.Instance.DisableReportProblemLoadAndSaveButtons();
        }, delegate
        {
            Singleton<ReportProblemResultPanel>.Instance.ShowPanel(false);
        });
    }

    public void ReportKnownProblem(Problem problem)
    {
        // A problem is added to the list only in the success callback, after saving. Until that
        // runs, repeated calls record and send it again.
        if (!reportProblemData.reportedProblems.Contains(problem))
        {
            Crashlytics.RecordCustomException(problem.ToString(), string.Empty, string.Empty);
            Singleton<ApiManager>.Instance.AddErrorReport(problem.ToString(), SaveGame.GetSaveGameData(), delegate
            {
                reportProblemData.reportedProblems.Add(problem);
                Singleton<Player>.Instance.SaveReportProblem(reportProblemData);
            }, null, null);
        }
    }

    private void Start()
    {
        this.reportProblemData = Singleton<Player>.Instance.reportProblemData;
    }
}
