/*
 * Runs the prestige cycle: it tracks money earned this prestige against a threshold, brings in the
 * sheikh and refreshes the two prestige panels on every money change, and shows a state panel that
 * leads to an offer panel. Accepting the offer plays a money-rain animation, applies the rewards,
 * raises the prestige and reloads the current scene. The threshold and every reward are derived
 * from the player's current prestige level, so they are all read before that level is increased.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Prestige : MonoBehaviour
{
    /// <summary>
    /// Threshold of money earned this prestige needed to sell; computed in Start and again each
    /// time the state panel is shown.
    /// </summary>
    private ulong moneyRequired;

    /// <summary>
    /// Cleared once an offer is accepted, so neither panel can be opened while the sale plays out.
    /// </summary>
    private bool isPlaying = true;

    void Start()
    {
        moneyRequired = GetMoneyRequired();

        // Runs the same check on every money change, so the sheikh appears as soon as the
        // threshold is crossed.
        EventManager.AddListener("moneyAmountChanged", UpdateSheikhAndPanels);
        UpdateSheikhAndPanels();
    }

    private bool CanSellFactory()
    {
        return Singleton<Player>.Instance.earnedMoneyCurrentPrestige >= moneyRequired;
    }

    private void UpdateSheikhAndPanels()
    {
        // The visibility check keeps repeated money events from starting the walk again while the
        // sheikh is already shown.
        if (CanSellFactory() && !Singleton<Sheikh>.Instance.IsVisible())
        {
            Singleton<Sheikh>.Instance.Walk();
        }
        
        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.PrestigeState);
        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.PrestigeOffer);
    }

    private void InformationInStatePanel(GameObject panel)
    {
        panel.transform.Find("Current prestige").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Aktualny prestiż:") + " " + Singleton<Player>.Instance.GetPrestige();

        panel.transform.Find("Current bonus").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Bonus do sprzedaży aut:") + " " + Singleton<Player>.Instance.percentOfIncreasePriceOfCars.ToString("0.00") + "%";
        
        // Progress fraction, e.g. 1,750,000 earned of 3,500,000 gives 0.5.
        panel.transform.Find("Progress").GetComponent<Slider>().value = (float) Singleton<Player>.Instance.earnedMoneyCurrentPrestige / (float) moneyRequired;
        panel.transform.Find("Progress/Text").GetComponent<UnityEngine.UI.Text>().text = DisplayedAmount.GetDisplayedAmount(Singleton<Player>.Instance.earnedMoneyCurrentPrestige) + " / " + DisplayedAmount.GetDisplayedAmount(moneyRequired);

        var browseOfferButton = panel.transform.Find("Browse the offer").GetComponent<Button>();
        browseOfferButton.gameObject.SetActive(CanSellFactory());
        // Listeners are cleared first because this runs on every refresh; otherwise each refresh
        // would add another handler.
        browseOfferButton.onClick.RemoveAllListeners();
        browseOfferButton.onClick.AddListener(BrowseOfferButtonClicked);
    }

    public void ShowStatePanel(bool show)
    {
        if (!isPlaying)
        {
            return;
        }

        // Recomputed here because the prestige level may have changed since Start.
        moneyRequired = GetMoneyRequired();

        // The first callback fills the panel; the second closes it and calls this method again
        // with false.
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Prestiż", Background.MediumWithDollars, Panel.PrestigeState, show, Direction.Right, 
            panel => { InformationInStatePanel(panel); }, 
            panel => { Singleton<PanelManager>.Instance.TryToClosePanel(Panel.PrestigeState); ShowStatePanel(false);},
            null, null, null, false, false);
    }

    private void BrowseOfferButtonClicked()
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.PrestigeState);
        ShowOfferPanel(true);
    }

    private void InformationInOfferPanel(GameObject panel)
    {
        panel.transform.Find("Offer").GetComponent<TextMeshProUGUI>().text = GetOfferText();

        var sellButton = panel.transform.Find("Sell").GetComponent<Button>();
        sellButton.onClick.RemoveAllListeners();
        sellButton.onClick.AddListener(AcceptButtonClicked);

        var cancelButton = panel.transform.Find("Think over the offer").GetComponent<Button>();
        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(CancelButtonClicked);
    }

    public void ShowOfferPanel(bool show)
    {
        if (!isPlaying)
        {
            return;
        }

        Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Oferta prestiżu", Background.Large, Panel.PrestigeOffer, show, Direction.Right, 
            panel => { InformationInOfferPanel(panel); }, 
            panel => { Singleton<PanelManager>.Instance.TryToClosePanel(Panel.PrestigeOffer); ShowOfferPanel(false); },
            null, null, null, false, false);

        Singleton<Sounds>.Instance.PlaySound(SoundName.PrestigeOffer);
    }

    private void AcceptButtonClicked()
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.PrestigeOffer);
        isPlaying = false;

        // The sale runs as a coroutine so the animation can play before the scene is reloaded.
        StartCoroutine(SellFactory());

        Singleton<Sounds>.Instance.PlaySound(SoundName.PrestigeAccepted);
    }

    private void CancelButtonClicked()
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.PrestigeOffer);
    }

    private IEnumerator SellFactory()
    {
        Singleton<RainOfMoneyAnimation>.Instance.Play(8.75f);
        // Waits slightly longer than the 8.75 second animation so it finishes before the reload.
        yield return new WaitForSeconds(9f);

        // Rewards are computed before AddPrestige, so they use the prestige level being left.
        Singleton<Player>.Instance.OnPrestigeAdded(GetMoneyReward(), Convert.ToInt64(GetCrystalsReward()), Convert.ToInt64(GetFansRewards()), GetPercentOfIncreasePriceOfCars());
        Player.AddPrestige();
        // Set before the reload so the reloaded scene's start sees it.
        Loading.showPanelInStartFunction = false;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        // LoadScene finishes on the next frame, so this load runs before the new scene starts.
        Singleton<Player>.Instance.Load();
    }

    private string GetOfferText()
    {
        var result = "<size=40>" + LocalizationManager.GetTextTranslation("Witaj!") + "</size>\n";
        result += "<align=\"left\">" + LocalizationManager.GetTextTranslation("Chciałbym kupić twoją firmę. W zamian mogę zaoferować: - /1/ na rozpoczęcie nowej firmy") + "</align>";

        // Each /n/ placeholder in the translated text is replaced by its reward; a placeholder
        // missing from the text is left unchanged.
        result = result.Replace("/1/", DisplayedAmount.GetDisplayedAmount(GetMoneyReward()) + " " + Sprites.moneySprite);
        result = result.Replace("/2/", GetPercentOfIncreasePriceOfCars().ToString("0.00") + "%");
        result = result.Replace("/3/", DisplayedAmount.GetDisplayedAmount(GetCrystalsReward()) + " " + Sprites.crystalsSprite);
        result = result.Replace("/4/", DisplayedAmount.GetDisplayedAmount(GetFansRewards()) + " " + Sprites.fansSprite);
        return result;
    }

    private ulong GetMoneyReward()
    {
        // E.g. prestige 2 gives 110,000 + 200,000 = 310,000.
        return Convert.ToUInt64(110000 + Singleton<Player>.Instance.GetPrestige() * 100000);
    }

    private ulong GetCrystalsReward()
    {
        // E.g. prestige 2 gives 20 + 20 = 40.
        return Convert.ToUInt64(20 + Singleton<Player>.Instance.GetPrestige() * 10);
    }

    private ulong GetFansRewards()
    {
        // Scales with this prestige's earnings, e.g. 5,000,000 earned gives 500 fans.
        return Convert.ToUInt64(Singleton<Player>.Instance.earnedMoneyCurrentPrestige / 10000);
    }

    private float GetPercentOfIncreasePriceOfCars()
    {
        // E.g. prestige 1 gives 25 + 25 = 50 percent.
        return 25f + (Singleton<Player>.Instance.GetPrestige() * 25f);
    }
    
    private ulong GetMoneyRequired()
    {
	    // Grows by a factor of 2.5 per prestige: 3,500,000 at prestige 0, 8,750,000 at 1,
	    // 21,875,000 at 2.
	    return Convert.ToUInt64(3500000 * Math.Pow(2.5, Singleton<Player>.Instance.GetPrestige()));
    }
}
