/*
 * Offers to buy a random share of the cars on the parking lot. ShowPanel picks the cars and prices
 * them, PanelManager shows the panel and calls SetupOfferPanel to fill the text and wire the
 * buttons, and accepting pays the whole offer before selling each picked car through CarSeller.
 * carsToSell and offerPrice are the state shared between these steps, so ShowPanel must run before
 * any setup or sale. Closing runs OnClosePanel, which hides the merchant and clears isVisible.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class MerchantPanel : Singleton<MerchantPanel>
{
	[HideInInspector]
	public bool isVisible;

	/// <summary>
	/// Set by ShowPanel and null until then, so building text or selling before it throws.
	/// </summary>
	private List<ParkingCar> carsToSell;

	/// <summary>
	/// Total from Parking.GetPriceOfCars for carsToSell, paid as one sum when the offer is
	/// accepted.
	/// </summary>
	private long offerPrice;

	private string GetOfferText()
	{
		string text = LocalizationManager.GetTextTranslation("Widzę, że na twoim parkingu zalega trochę samochodów. Jeśli potrzebujesz łatwej gotówki, to mogę kupić od ciebie /1/ ");
		// Each token in the translated text is replaced by the count or the formatted price;
		// Replace leaves the text unchanged when a token is absent.
		text = text.Replace("/1/", carsToSell.Count.ToString());
		text = text.Replace("/2/", DisplayedAmount.GetDisplayedAmount(offerPrice));
		return text;
	}

	private string BuildLoyaltyText()
	{
		string text = LocalizationManager.GetTextTranslation("Lojalność");
		text = text.Replace("Henry", carsToSell.Count.ToString());
		text = text.Replace(" sprite", DisplayedAmount.GetDisplayedAmount(offerPrice));
		return text;
	}

	private void OnClosePanel()
	{
		Singleton<Merchant>.Instance.Hide();
		isVisible = false;
	}

	private static void CloseMerchantPanel()
	{
		Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Merchant);
	}

	private static void ClosePanelMinus38()
	{
		Singleton<PanelManager>.Instance.TryToClosePanel((Panel)(-38));
	}

	public void ShowPanel()
	{
		// The fraction passed to Parking is a random float between 0.1 and 0.5, for example 0.3.
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(0.1f, 0.5f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "Oferta", Background.LargeMovedToLeft, Panel.Merchant, true, Direction.Left, SetupOfferPanel, null, null, null, OnClosePanel, false, false);
		isVisible = true;
	}

	private void OnOfferAccepted()
	{
		Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Merchant);
		AcceptOffer();
	}

	private void ClosePanel79AndSell()
	{
		Singleton<PanelManager>.Instance.TryToClosePanel((Panel)79);
		SellCarsUnmarked();
	}

	private void AcceptOffer()
	{
		Player.AddMoney(offerPrice);
		// The flag is set before SellCar so it is already in place while the car is being sold.
		foreach (ParkingCar car in carsToSell)
		{
			car.soldToMerchant = true;
			Singleton<CarSeller>.Instance.SellCar(car);
		}
	}

	private void SellCarsUnmarked()
	{
		Player.AddMoney(offerPrice);
		foreach (ParkingCar car in carsToSell)
		{
			// Same sale as AcceptOffer, but each car is flagged false.
			car.soldToMerchant = false;
			Singleton<CarSeller>.Instance.SellCar(car);
		}
	}

	private void HideMerchant()
	{
		Singleton<Merchant>.Instance.Hide();
		isVisible = false;
	}

	private void HideMerchantStayVisible()
	{
		Singleton<Merchant>.Instance.Hide();
		isVisible = true;
	}

	private void SetupOfferPanel(GameObject panel)
	{
		panel.transform.Find("Offer").GetComponent<TextMeshProUGUI>().text = GetOfferText();
		// AddListener appends, so if the same panel object is set up again, one click runs every
		// listener added to it.
		panel.transform.Find("Yes").GetComponent<Button>().onClick.AddListener(OnOfferAccepted);
		panel.transform.Find("No").GetComponent<Button>().onClick.AddListener(CloseMerchantPanel);
	}

	private void SetupLoyaltyPanel(GameObject panel)
	{
		panel.transform.Find(".mp3").GetComponent<TextMeshProUGUI>().text = BuildLoyaltyText();
		panel.transform.Find("application/json").GetComponent<Button>().onClick.AddListener(ClosePanel79AndSell);
		panel.transform.Find("Exception launching auth code request: ").GetComponent<Button>().onClick.AddListener(ClosePanelMinus38);
	}
}
