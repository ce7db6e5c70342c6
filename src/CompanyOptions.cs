/*
 * Builds the company options tab by asking PanelManager to show the options panel. A setup
 * callback wires each action button to the singleton panel it opens and enables buttons by the
 * player's role. The method passed after that callback closes the panel and rebuilds the tab
 * through ShowTab. A separate entry point closes the panel and hands off to Company once the
 * player leaves or the company is dissolved.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompanyOptions : Singleton<CompanyOptions>
{
    public void ShowTab()
    {
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Spółka", Background.SemiTransparent, Panel.CompanyOptions, false, null, (panel) => {
            Singleton<Company>.Instance.selectedTab = CompanyTabs.Options;
            var president = Singleton<Company>.Instance.player.IsPresident();
            var rightHandMan = Singleton<Company>.Instance.player.IsRightHandMan();

            var buttons = panel.transform.Find("Buttons container").gameObject;
            Button dissolve = buttons.transform.Find("Dissolve the company").GetComponent<Button>();
            dissolve.onClick.AddListener(Singleton<DissolveCompany>.Instance.ShowPanel);
            // Only the president may dissolve, set ranks or set requirements, while the right-hand
            // man also gets description and kick. The leave button's interactable flag is never
            // set here, so it keeps whatever state the panel gives it.
            dissolve.interactable = president;

            Button description = buttons.transform.Find("Set a description").GetComponent<Button>();
            description.onClick.AddListener(Singleton<CompanyDescription>.Instance.ShowPanel);
            description.interactable = president || rightHandMan;

            Button leave = buttons.transform.Find("Leave the company").GetComponent<Button>();
            leave.onClick.AddListener(Singleton<LeaveCompany>.Instance.ShowPanel);

            Button playerRank = buttons.transform.Find("Set player's rank").GetComponent<Button>();
            playerRank.onClick.AddListener(Singleton<PlayersRank>.Instance.ShowPanel);
            playerRank.interactable = president;

            Button requirements = buttons.transform.Find("Set requirements").GetComponent<Button>();
            requirements.onClick.AddListener(Singleton<CompanyRequirements>.Instance.ShowPanel);
            requirements.interactable = president;

            Button kick = buttons.transform.Find("Kick a player").GetComponent<Button>();
            kick.onClick.AddListener(Singleton<KickPlayerOutOfCompany>.Instance.ShowPanel);
            kick.interactable = president || rightHandMan;

            // This is cleared only after every button is wired, so the loading flag stays set
            // while the tab is built.
            Singleton<Company>.Instance.tabIsLoadingInformation = false;
        },
        OnOptionsPanelClosed, null, null, null, false, false);
    }

    void OnOptionsPanelClosed(GameObject panel)
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyOptions);
        // Reopens the tab right away with freshly wired buttons and refreshed role checks.
        ShowTab();
    }

    public void OnCompanyWasDissolvedOrLeftCompany()
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyOptions);
        Singleton<Company>.Instance.OnLeavingCompany();
    }
}
