/*
 * Walks the player through two confirmation panels before asking the server to dissolve their
 * company. ShowPanel opens a question panel that names the company, and its Dissolve button leads
 * to ShowConfirmation. ShowConfirmation swaps that panel for a signature panel showing the
 * player's nick, company and date. Signing it leaves only a background shown and sends the
 * dissolve request through ApiManager. The request has separate success, no-connection and
 * server-problem callbacks.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class DissolveCompany : Singleton<DissolveCompany>
{
    public void ShowPanel()
    {
        PanelManager.Instance.ShowPanel(gameObject, string.Empty, Background.MediumOrange, Panel.DissolveCompanyQuestion, false, null, delegate(GameObject panel)
        {
            // The /1/ marker is replaced after translation, so every translation of this text must
            // keep it.
            panel.transform.Find("Question").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Czy jesteś pewien, że chcesz rozwiązać spółkę /1/? Zostanie ona na stałe usunięta, a bonusy z ulepszeń przestaną oddziałowywać na członków.").Replace("/1/", Player.Instance.company);
            panel.transform.Find("Dissolve").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(ShowConfirmation));
            panel.transform.Find("Cancel").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate
            {
                PanelManager.Instance.TryToClosePanel(Panel.DissolveCompanyQuestion);
            });
        }, null, null, null, null, false, false);
    }

    private void ShowConfirmation()
    {
        // Closing the question first means only one of the two panels is open at a time.
        PanelManager.Instance.TryToClosePanel(Panel.DissolveCompanyQuestion);
        PanelManager.Instance.ShowPanel(gameObject, string.Empty, Background.MediumOrange, Panel.DissolveCompanyConfirmation, false, null, delegate(GameObject panel)
        {
            // The markers become nick, company and the player's dateTime as a culture-dependent
            // short date.
            panel.transform.Find("Information").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Ja, /1/ rozwiązuję spółkę /2/ z dniem /3/").Replace("/1/", Player.Instance.nick).Replace("/2/", Player.Instance.company).Replace("/3/", Player.Instance.dateTime.ToShortDateString());
            panel.transform.Find("Sign").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(DissolvingCompany));
        }, null, null, null, null, false, false);
    }

    private void DissolvingCompany()
    {
        // The background stays shown while the request is pending, even though the confirmation
        // panel itself closes.
        PanelManager.Instance.ShowOnlyBackgroundForPanel(gameObject);
        PanelManager.Instance.TryToClosePanel(Panel.DissolveCompanyConfirmation);
        
        ApiManager.Instance.DissolveCommpany(OnCompanyDissolved, delegate()
        {
            // With no connection, the company options panel is closed before the no-internet
            // handler runs.
            PanelManager.Instance.TryToClosePanel(Panel.CompanyOptions);
            NoInternetConnection.Instance.OnNoInternetConnection();
        }, OnServerProblem);
        
    }
    
    private static void OnCompanyDissolved()
    {
        // The panel registered as Hidden is closed before CompanyOptions reacts to the dissolved
        // company.
        PanelManager.Instance.TryToClosePanel(Panel.Hidden);
        CompanyOptions.Instance.OnCompanyWasDissolvedOrLeftCompany();
    }

    private static void OnServerProblem()
    {
        ProblemWithServer.Instance.TryToShowPanel();
    }
}
