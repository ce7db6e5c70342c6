/*
 * Builds the company's Upgrades tab from freshly fetched company details. ShowTab marks Upgrades
 * as the selected company tab, shows an empty tab and asks the server for the details. The answer
 * replaces Company.companyDetails, and then the panel is shown and InformationInTab fills it. A
 * failed request closes the tab and shows the no-connection panel or the server-problem panel.
 * InformationInTab writes the company's points and, for every upgrade that CompanyUpgrades holds,
 * its texts, price and buy button.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class CompanyUpgradesTab : Singleton<CompanyUpgradesTab>
{
    protected CompanyUpgradesTab() {}

    // Shows the Upgrades tab with the company's points read anew; it is also the tab's refresh, which gets the tab shown before
    public void ShowTab(GameObject shownTab)
    {
        // A non-null tab means a refresh, so the old tab is closed before the empty one goes up.
        if (shownTab != null)
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyUpgrades);

        Singleton<Company>.Instance.selectedTab = CompanyTabs.Upgrades;
        Singleton<PanelManager>.Instance.ShowEmptyTab(Panel.CompanyUpgrades);
        Singleton<ApiManager>.Instance.GetCompanyDetails(Singleton<Player>.Instance.company, (JObject response) =>
        {
            // This object is where InformationInTab reads the points from, so it must be replaced
            // before the panel is shown.
            Singleton<Company>.Instance.companyDetails = JsonUtility.FromJson<CompanyDetails>(response.ToString());
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyUpgrades);
            // InformationInTab fills the panel; ShowTab, which takes the shown tab, goes along as
            // the refresh action.
            Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Spółka", Background.LargeWithTabs, Panel.CompanyUpgrades, false, null, InformationInTab, ShowTab, InformationInTab, null, null, false, false);
            Singleton<Company>.Instance.tabIsLoadingInformation = false;
        },
        () => { Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyUpgrades); Singleton<NoInternetConnection>.Instance.OnNoInternetConnection(); },
        () => { Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyUpgrades); Singleton<ProblemWithServer>.Instance.TryToShowPanel(); });
    }

    // Each upgrade has its row, named after its type
    void InformationInTab(GameObject tab)
    {
        tab.transform.Find("Points").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Punkty spółki:") + " " + Singleton<Company>.Instance.companyDetails.points;

        foreach (CompanyUpgrade upgrade in Singleton<CompanyUpgrades>.Instance.upgrades)
        {
            Transform row = tab.transform.Find("Upgrades container/" + upgrade.type);
            // The price is read once and used for both the buy check and the button text.
            int price = upgrade.GetPrice();
            row.Find("Title").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation(upgrade.title);
            row.Find("Description").GetComponent<TextMeshProUGUI>().text = upgrade.GetDescription();
            row.Find("Amount").GetComponent<TextMeshProUGUI>().text = upgrade.GetAmountDescription();

            Button buy = row.Find("Buy").GetComponent<Button>();
            buy.interactable = Singleton<CompanyUpgrades>.Instance.CanBuyUpgrade(upgrade, price);
            // At the max level the button shows the translated "MAX" instead of a price.
            buy.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = upgrade.IsMaxLevel() ? LocalizationManager.GetTextTranslation("MAX") : price.ToString();
            // Clearing first keeps one listener per button when the same row is filled more than
            // once.
            buy.onClick.RemoveAllListeners();
            // C# foreach gives each iteration its own variable, so each button buys the upgrade of
            // its own row.
            buy.onClick.AddListener(() => Singleton<CompanyUpgrades>.Instance.AddLevel(upgrade));
        }
    }
}
