/*
 * Runs the bonuses panel. Show has the panel manager open it with InformationInPanel and
 * UpdateInformationInBonusesContainers as callbacks; InformationInPanel sets up the panel once and
 * then calls the update method itself. Two kinds of countdown coroutine run alongside: an
 * earnings-bonus banner and one timer per timed bonus. When either countdown ends, it asks the
 * panel manager to refresh the bonuses panel. AddBonusToAnimate queues indexes that the next
 * update pulses once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class BonusesPanel : Singleton<BonusesPanel>
{
	public void Show(bool hasResolution)
	{
		// The last callback hides the bonuses tutorial step.
		Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Bonusy", Background.Stand, Panel.Bonuses, true, Direction.Right, InformationInPanel, null, UpdateInformationInBonusesContainers, null, delegate { Singleton<Tutorial>.Instance.TryToHide(TutorialStep.Bonuses); }, false, false);
		StartCoroutine(Singleton<Tutorial>.Instance.TryToShowWithDelay(TutorialStep.Bonuses));
	}

	private void Start()
	{
		// Starts the banner only while the earnings bonus is on and no banner is already running.
		if (ShouldShowBonusToEarningsTimeLeft()) {
			StartCoroutine(UpdateBonusToEarningsTimeLeft());
		}
		bonusesToAnimate = new List<int>();
	}

	private GameObject bonusToEarningsObject;
	private bool shouldHide;

	public IEnumerator UpdateBonusToEarningsTimeLeft()
	{
		// The banner is created under the panel's parent and made the first sibling, so later
		// siblings draw over it.
		bonusToEarningsObject = Instantiate(Resources.Load("Panels/Information/Bonus to earnings") as GameObject, transform.parent);
		bonusToEarningsObject.transform.SetAsFirstSibling();
		// While this is true, ShouldShowBonusToEarningsTimeLeft returns false, which keeps a
		// second banner from starting.
		shouldHide = true;

		TextMeshProUGUI text = bonusToEarningsObject.transform.Find("Text").GetComponent<TextMeshProUGUI>();

		// The time left is recomputed every updatesInterval seconds until the bonus ends.
		while (Singleton<Bonuses>.Instance.BonusToEarningsIsOn()) {
			float secondsFromFinish = (float)(Singleton<Bonuses>.Instance.timeWhenBonusToEarningsWillFinish - DateTime.UtcNow).TotalSeconds;
			text.text = LocalizationManager.GetTextTranslation("Bonus do zarobków")
				+ ": " + DisplayedLeftTime.WithoutSquareBracketsAndWithoutZeros(secondsFromFinish);
			yield return new WaitForSeconds(updatesInterval);
		}

		// Once the bonus ends, the banner is removed, the flag is cleared and the panel is
		// redrawn.
		Destroy(bonusToEarningsObject);
		shouldHide = false;
		Singleton<PanelManager>.Instance.TryToRefreshInformationInPanel(Panel.Bonuses);
	}

	public bool ShouldShowBonusToEarningsTimeLeft()
	{
		return Singleton<Bonuses>.Instance.BonusToEarningsIsOn() && !shouldHide;
	}

	private void InformationInPanel(GameObject panel)
	{
		StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.Bonuses, panel.transform.Find("Mask").GetComponent<ScrollRect>(), true, false));

		GameObject buyCrystalsButton = panel.transform.Find("Buy crystals button").gameObject;
		// When offline, the crystals button is disabled instead of getting a listener.
		if (Singleton<NoInternetConnection>.Instance.isOnline) {
			buyCrystalsButton.GetComponent<Button>().onClick.AddListener(() => Singleton<BuyingCrystalsPanel>.Instance.Show());
		} else {
			buyCrystalsButton.GetComponent<Button>().interactable = false;
		}

		UpdateInformationInBonusesContainers(panel);
	}

	private float updatesInterval = 1f;

	private void UpdateInformationInBonusesContainers(GameObject panel)
	{
		List<Bonus> bonuses = Singleton<Bonuses>.Instance.bonuses;
		GameObject content = panel.transform.Find("Mask/Content").gameObject;

		// Children of Content are matched to bonuses by index, so Content needs at least
		// bonuses.Count children in the same order.
		for (int i = 0; i < bonuses.Count; i++) {
			int price;

			GameObject bonus = content.transform.GetChild(i).gameObject;

			bonus.transform.Find("Title").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation(bonuses[i].title);

			TextMeshProUGUI description = bonus.transform.Find("Description").GetComponent<TextMeshProUGUI>();
			description.text = LocalizationManager.GetTextTranslation(bonuses[i].description);
			if (bonuses[i].type == BonusType.Money) {
				// For a money bonus, the price is recomputed from current income, stored on the
				// bonus, and put in place of the "/1/" placeholder.
				bonuses[i].moneyPrice = Singleton<Bonuses>.Instance.GetIncome(bonuses[i].feature);
				description.text = description.text.Replace("/1/", DisplayedAmount.GetDisplayedAmount(bonuses[i].moneyPrice)) + Sprites.moneySprite;
			}

			Text effectText = bonus.transform.Find("State/Text").GetComponent<Text>();
			if (bonuses[i].ShouldDisplayRemainingTime()) {
				// Any running timer for this bonus is stopped first, so only one coroutine writes
				// its text after a refresh.
				if (bonusTimeLeftCoroutines.ContainsKey(bonuses[i])) {
					StopCoroutine(bonusTimeLeftCoroutines[bonuses[i]]);
				}
				bonusTimeLeftCoroutines[bonuses[i]] = StartCoroutine(UpdateBonusTimeLeft(bonuses[i], effectText));
			} else if (bonuses[i].ShouldDisplayDescriptionOfAddedImprovement()) {
				effectText.text = bonuses[i].GetDescriptionOfAddedImprovement();
			}
			// The index is removed so the pulse plays only once.
			if (bonusesToAnimate.Contains(i)) {
				bonusesToAnimate.Remove(i);
				StartCoroutine(Singleton<PanelManager>.Instance.StartPulseNotLoopAnimation(effectText.GetComponent<Animator>()));
			}

			GameObject buyButton = bonus.transform.Find("Buy").gameObject;
			price = bonuses[i].GetPrice();
			// A price of 0 means the bonus is bought by watching an ad. For example, 0 shows the
			// ad sprite, while 150 shows the formatted amount followed by the crystals sprite. At
			// max level, MAX replaces either.
			bool usesAd = price == 0;
			TextMeshProUGUI priceText = buyButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();
			priceText.text = usesAd ? Sprites.advertisementSprite : DisplayedAmount.GetDisplayedAmount(price) + " " + Sprites.crystalsSprite;
			if (bonuses[i].MaxLevel()) {
				priceText.text = LocalizationManager.GetTextTranslation("MAX");
			}

			Button buyButtonComponent = buyButton.GetComponent<Button>();
			// This method runs on every refresh, so old listeners are cleared before new ones are
			// added; otherwise clicks would stack.
			buyButtonComponent.onClick.RemoveAllListeners();
			buyButtonComponent.gameObject.GetComponent<ButtonSound>().AddButtonOnClickListener();
			if (Singleton<Bonuses>.Instance.CanBuy(bonuses[i])) {
				if (usesAd) {
					buyButtonComponent.onClick.AddListener(() => Singleton<Ads>.Instance.ShowAd());
				} else {
					PayButton payButton = buyButton.GetComponent<PayButton>();
					if (payButton == null) {
						payButton = buyButton.AddComponent<PayButton>();
					}
					payButton.SetTypeAndPrice(PayButtonType.Crystals, price);
					// The crystals are subtracted by this listener, which is added before the one
					// from AddListenerToBuyButton.
					buyButtonComponent.onClick.AddListener(delegate { Player.SubtractCrystals(price); });
				}
				Singleton<Bonuses>.Instance.AddListenerToBuyButton(buyButtonComponent, bonuses[i]);
			} else {
				buyButtonComponent.interactable = false;
			}
		}
	}

	private List<int> bonusesToAnimate;

	private Dictionary<Bonus, Coroutine> bonusTimeLeftCoroutines = new Dictionary<Bonus, Coroutine>();

	IEnumerator UpdateBonusTimeLeft(Bonus renewedBonus, Text text)
	{
		// Starting at 1 lets the loop run at least once. Under one second left, it polls every
		// frame; for example, at 0.4 s it yields each frame until the time goes negative.
		float secondsFromFinish = 1f;
		while (text != null && secondsFromFinish >= 0) {
			secondsFromFinish = (float)(renewedBonus.endDate - DateTime.UtcNow).TotalSeconds;
			text.text = DisplayedLeftTime.WithoutSquareBracketsAndWithoutZeros(secondsFromFinish);
			if (secondsFromFinish >= 1) {
				yield return new WaitForSeconds(updatesInterval);
			} else {
				yield return null;
			}
		}
		// The text may already be destroyed if the panel closed.
		if (text != null) {
			text.text = String.Empty;
		}
		Singleton<PanelManager>.Instance.TryToRefreshInformationInPanel(Panel.Bonuses);
	}

	public void AddBonusToAnimate(int bonusIndex)
	{
		// The index is into Bonuses.bonuses and is used up by the next update.
		bonusesToAnimate.Add(bonusIndex);
	}
}
