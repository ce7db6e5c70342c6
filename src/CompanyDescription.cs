/*
 * Lets the player view and edit their company's description. ShowPanel fetches the company
 * details, then opens the panel, caching the parsed details on the shared Company singleton and
 * wiring the Save and Cancel buttons. SaveDescription sends the edited text and updates that cache
 * on success. In both calls, a lost connection closes the company options panel and shows a
 * notice, and a server error shows a problem panel.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CompanyDescription : Singleton<CompanyDescription> {

    /// <summary>
    /// Assigned in ShowPanel's panel callback; SaveDescription reads it, so the panel must be built
    /// first.
    /// </summary>
    private InputField descriptionField;

    public void ShowPanel() {
        PanelManager.Instance.ShowOnlyBackgroundForPanel(gameObject);
        ApiManager.Instance.GetCompanyDetails(
            Player.Instance.company,
            (JObject jsonResult) => {
                PanelManager.Instance.ShowPanel(gameObject, "", Background.MediumOrange, Panel.CompanyDescription, false,
                    null, (GameObject panel) => {
                        // Replaced only once the panel is built from the fetched JSON.
                        Singleton<Company>.Instance.companyDetails = JsonUtility.FromJson<CompanyDetails>(jsonResult.ToString());
                        descriptionField = panel.transform.Find("Description").GetComponent<InputField>();
                        descriptionField.text = Singleton<Company>.Instance.companyDetails.description;
                        panel.transform.Find("Save").GetComponent<Button>().onClick.AddListener(SaveDescription);
                        panel.transform.Find("Cancel").GetComponent<Button>().onClick.AddListener(() => {
                            PanelManager.Instance.TryToClosePanel(Panel.CompanyDescription);
                        });
                    }, null, null, null, null, false, false);
            },
            () => {
                PanelManager.Instance.TryToClosePanel(Panel.CompanyOptions);
                NoInternetConnection.Instance.OnNoInternetConnection();
            },
            () => ProblemWithServer.Instance.TryToShowPanel()
        );
    }

    private void SaveDescription() {
        PanelManager.Instance.ShowOnlyBackgroundForPanel(gameObject);
        PanelManager.Instance.TryToClosePanel(Panel.CompanyDescription);
        ApiManager.Instance.SetCompanyDescription(
            Player.Instance.company,
            descriptionField.text,
            () => {
                // Updated only after the server confirms, so a failed save keeps the previous
                // cached description.
                Singleton<Company>.Instance.companyDetails.description = descriptionField.text;
                PanelManager.Instance.TryToClosePanel(Panel.Hidden);
            },
            () => {
                PanelManager.Instance.TryToClosePanel(Panel.CompanyOptions);
                NoInternetConnection.Instance.OnNoInternetConnection();
            },
            () => ProblemWithServer.Instance.TryToShowPanel()
        );
    }
}
