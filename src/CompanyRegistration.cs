/*
 * Shows a panel where the player names a new company for a crystal price, checks the name and
 * sends it to the server. ShowPanel opens the panel and hands it to InformationInPanel, which
 * stores the error text, input field and button that TryToRegisterCompany later uses. On success
 * the crystals are subtracted, both panels close and a congratulations panel leads on to the
 * company panel. A lost connection closes both panels, while other errors unlock the input again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.Events;

public class CompanyRegistration : Singleton<CompanyRegistration>
{
    InputField inputFieldCompanyName;
    Button createButton;
    TextMeshProUGUI errorText;
    /// <summary>
    /// Cost in crystals: shown on the panel, given to the pay button and subtracted only after the
    /// server confirms registration.
    /// </summary>
    int price = 20;

    public void ShowPanel()
    {
        PanelManager.Instance.ShowPanel(gameObject, "Uwaga!", Background.MediumOrange, Panel.CompanyRegistration, false,
            null, delegate (GameObject panel)
            {
                InformationInPanel(panel);
            }, null, null, null, null, false, false);
    }

    private void ShowError(string error)
    {
        errorText.text = error;
        errorText.color = Color.red;
    }
    void InformationInPanel(GameObject panel)
    {
        // The text under this child doubles as the error display written by ShowError.
        errorText = panel.transform.Find("Enter the company name").GetComponent<TextMeshProUGUI>();

        panel.transform.Find("Price").GetComponent<TextMeshProUGUI>().text = price.ToString() + " " + Sprites.crystalsSprite;

        inputFieldCompanyName = panel.transform.Find("InputField").GetComponent<InputField>();
        inputFieldCompanyName.characterLimit = 16;

        createButton = panel.transform.Find("Create").GetComponent<Button>();
        // Validation happens on click; for example "ab" fails the length check and no request is
        // sent.
        createButton.onClick.AddListener(TryToRegisterCompany);

        PayButton payButton = createButton.gameObject.AddComponent<PayButton>();
        payButton.SetTypeAndPrice(PayButtonType.Crystals, price);
    }
    private void TryToRegisterCompany()
    {
        if (inputFieldCompanyName.text.Length < 3)
        {
            ShowError(I2.Loc.LocalizationManager.GetTextTranslation("Nazwa spółki powinna składać się przynajmniej z 3 znaków."));
            return;
        }
        if (!RegexConstantsAndFunction.NameIsCorrect(inputFieldCompanyName.text))
        {
            ShowError(I2.Loc.LocalizationManager.GetTextTranslation("Nazwa spółki może zawierać tylko litery i cyfry."));
            return;
        }
        // Locked while the request is pending so the name cannot change or be resent; only the
        // error callback unlocks it.
        createButton.interactable = false;
        inputFieldCompanyName.interactable = false;

        ApiManager.Instance.RegisterCompany(inputFieldCompanyName.text, DoActionAfterRegisteringTheCompany, DoActionAfterNoInternetConnection, delegate (string error)
        {
            createButton.interactable = true;
            inputFieldCompanyName.interactable = true;

            // Only a message containing "already exists" is shown inline; any other error opens
            // the server problem panel instead.
            if (error.Contains("already exists"))
            {
                ShowError(I2.Loc.LocalizationManager.GetTextTranslation("Taka nazwa spółki już istnieje."));
            }
            else
            {
                ProblemWithServer.Instance.TryToShowPanel();
            }
        });
    }

    void DoActionAfterRegisteringTheCompany()
    {
        // The input field stayed locked during the request, so its text is the registered name.
        Company.Instance.OnCreatedOrJoinedCompany(inputFieldCompanyName.text, "Prezes");

        Player.SubtractCrystals(price);
        PanelManager.Instance.TryToClosePanel(Panel.CompanyRegistration);
        PanelManager.Instance.TryToClosePanel(Panel.ListOfCompanies);

        Congratulations.Instance.ShowPanel(CongratulationsType.Congratulations, delegate
        {
            Company.Instance.ShowPanel();
        });
    }
    /// <summary>
    /// Static, since it reads no instance fields.
    /// </summary>
    static void DoActionAfterNoInternetConnection()
    {
        PanelManager.Instance.TryToClosePanel(Panel.CompanyRegistration);
        PanelManager.Instance.TryToClosePanel(Panel.ListOfCompanies);
        NoInternetConnection.Instance.OnNoInternetConnection();
    }
}
