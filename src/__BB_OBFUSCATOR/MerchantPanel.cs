using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class MerchantPanel : Singleton<MerchantPanel>
{
	[HideInInspector]
	public bool isVisible;

	private List<ParkingCar> carsToSell;

	private long offerPrice;

	private string GetOfferText()
	{
		string text = LocalizationManager.GetTextTranslation("Widzę, że na twoim parkingu zalega trochę samochodów. Jeśli potrzebujesz łatwej gotówki, to mogę kupić od ciebie /1/ ");
		text = text.Replace("/1/", carsToSell.Count.ToString());
		text = text.Replace("/2/", DisplayedAmount.GetDisplayedAmount(offerPrice));
		return text;
	}

	private string BuildStandardText()
	{
		string text = LocalizationManager.GetTextTranslation("STANDARD");
		text = text.Replace("create", carsToSell.Count.ToString());
		text = text.Replace("Pojemność magazynu", DisplayedAmount.__BB_OBFUSCATOR_BABAAB(offerPrice));
		return text;
	}

	private string BuildClassText()
	{
		string text = LocalizationManager.GetTextTranslation("class");
		text = text.Replace("Error encountered executing ", carsToSell.Count.ToString());
		text = text.Replace("/votes", DisplayedAmount.__BB_OBFUSCATOR_ABAAAB(offerPrice));
		return text;
	}

	private string BuildUndergroundText()
	{
		string text = LocalizationManager.GetTextTranslation("underground");
		text = text.Replace("End", carsToSell.Count.ToString());
		text = text.Replace("Energy left", DisplayedAmount.__BB_OBFUSCATOR_BBBAB(offerPrice));
		return text;
	}

	private string BuildCallbackText()
	{
		string text = LocalizationManager.GetTextTranslation("Entering internal callback for ");
		text = text.Replace("Watch ad", carsToSell.Count.ToString());
		text = text.Replace("putCustomAttribute", DisplayedAmount.__BB_OBFUSCATOR_BABBBB(offerPrice));
		return text;
	}

	private string BuildAdamText()
	{
		string text = LocalizationManager.GetTextTranslation("Adam");
		text = text.Replace(" ", carsToSell.Count.ToString());
		text = text.Replace("Offline time", DisplayedAmount.__BB_OBFUSCATOR_AAAABB(offerPrice));
		return text;
	}

	private string BuildLoyaltyText()
	{
		string text = LocalizationManager.GetTextTranslation("Lojalność");
		text = text.Replace("Henry", carsToSell.Count.ToString());
		text = text.Replace(" sprite", DisplayedAmount.GetDisplayedAmount(offerPrice));
		return text;
	}

	private string BuildAlanText()
	{
		string text = LocalizationManager.GetTextTranslation("Alan");
		text = text.Replace("Bradley", carsToSell.Count.ToString());
		text = text.Replace("java.util.Date", DisplayedAmount.__BB_OBFUSCATOR_ABAAAB(offerPrice));
		return text;
	}

	private string BuildStoragePrestigeText()
	{
		string text = LocalizationManager.GetTextTranslation("Czas przygotowania magazynu - do prestiżu");
		text = text.Replace("In total container", carsToSell.Count.ToString());
		text = text.Replace("Confirm password InputField", DisplayedAmount.__BB_OBFUSCATOR_BBAB(offerPrice));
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

	private static void ClosePanel127()
	{
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_ABAABB((Panel)127);
	}

	private static void ClosePanelMinus53()
	{
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_ABAAAB((Panel)(-53));
	}

	private static void ClosePanelMinus52()
	{
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_ABAABB((Panel)(-52));
	}

	private static void ClosePanelMinus101()
	{
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_AAABB((Panel)(-101));
	}

	private static void ClosePanelMinus38()
	{
		Singleton<PanelManager>.Instance.TryToClosePanel((Panel)(-38));
	}

	private static void ClosePanelMinus17()
	{
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_ABAABB((Panel)(-17));
	}

	public void ShowPanel()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(0.1f, 0.5f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "Oferta", Background.LargeMovedToLeft, Panel.Merchant, true, Direction.Left, SetupOfferPanel, null, null, null, OnClosePanel, false, false);
		isVisible = true;
	}

	public void ShowOfferMinus16()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(724f, 761f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_BABBB(base.gameObject, "There was an error creating a GameServices object. Check for log errors from GamesNativeSDK", Background.MediumNavyBlue, (Panel)(-16), false, Direction.Left, SetupOfferPanel, null, null, null, RefreshMerchantHiddenAlt, false, true);
		isVisible = true;
	}

	public void ShowMapOffer()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(451f, 970f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_BBBBAAB(base.gameObject, "Error retrieving user, signing out", Background.LargeMovedToLeft, Panel.Map, true, Direction.Right, SetupClassTextPanel, null, null, null, RefreshMerchantVisible, true, true);
		isVisible = true;
	}

	public void ShowOfferMinus13()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(851f, 811f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_AAABAAB(base.gameObject, "getAdapterClass", Background.MediumOrange, (Panel)(-13), true, Direction.Right, SetupAlanPanel, null, null, null, HideMerchant, true, true);
		isVisible = false;
	}

	public void ShowSelectTaskOffer()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(129f, 669f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "0", Background.MediumOrange, Panel.SelectTask, false, Direction.Right, SetupAlanPanel, null, null, null, RefreshMerchantVisibleAlt, true, false);
		isVisible = true;
	}

	public void ShowOfferMinus39()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(691f, 318f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "Unknown Types.VideoCaptureMode: ", Background.LargeMovedToLeft, (Panel)(-39), true, Direction.Right, SetupCallbackPanel, null, null, null, RefreshMerchantHidden, true, false);
		isVisible = false;
	}

	public void ShowOfferMinus37()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(433f, 770f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_AAABAAB(base.gameObject, "InternalOnP2PConnectedCallback", Background.LargeWithLines, (Panel)(-37), true, Direction.Left, SetupUndergroundPanel, null, null, null, RefreshMerchantVisibleAlt, false, true);
		isVisible = false;
	}

	public void ShowOfferMinus100()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(1095f, 251f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, " ", Background.MediumNavyBlue, (Panel)(-100), false, Direction.Right, SetupStandardPanel, null, null, null, RefreshMerchantHidden, false, true);
		isVisible = true;
	}

	public void ShowOfferMinus84()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(153f, 884f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_AAABAAB(base.gameObject, "ar-EG", Background.MediumOrange, (Panel)(-84), false, Direction.Right, SetupOfferPanelAlt, null, null, null, HideMerchantStayVisible, false, true);
		isVisible = false;
	}

	public void ShowLeaveCompanyOffer()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(1096f, 835f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_AAABAAB(base.gameObject, "file", Background.MediumNavyBlue, Panel.LeaveCompany, false, Direction.Right, SetupUndergroundPanelAlt, null, null, null, OnClosePanel, true, true);
		isVisible = true;
	}

	public void ShowOffer84()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(661f, 1617f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_AAABAAB(base.gameObject, "Text", Background.MediumOrange, (Panel)84, true, Direction.Right, SetupAdamPanel, null, null, null, HideMerchantStayVisible, true, true);
		isVisible = true;
	}

	public void ShowOffer68()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(1492f, 1168f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "{0}?action=Translate&list={1}:{2}={3}", Background.MediumOrange, (Panel)68, false, Direction.Left, SetupLoyaltyPanel, null, null, null, RefreshMerchantHidden, false, true);
		isVisible = true;
	}

	public void ShowOfferMinus71()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(614f, 1001f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_BABBB(base.gameObject, "com.google.games.bridge.TokenFragment", Background.MediumNavyBlue, (Panel)(-71), false, Direction.Left, SetupStoragePrestigePanel, null, null, null, RefreshMerchantVisibleAlt, false, false);
		isVisible = true;
	}

	public void ShowReportResultOffer()
	{
		carsToSell = Singleton<Parking>.Instance.GetRandomParkingCars(Random.Range(496f, 1866f));
		offerPrice = Singleton<Parking>.Instance.GetPriceOfCars(carsToSell);
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_BABBB(base.gameObject, "Error encountered executing NativeEndpointDiscoveryListenerHelper#InternalOnEndpointLostCallback. Smothering to avoid passing exception into Native: ", Background.LargeMovedToLeft, Panel.ReportProblemResult, false, Direction.Right, SetupLoyaltyPanel, null, null, null, OnClosePanel, true, false);
		isVisible = false;
	}

	private void OnOfferAccepted()
	{
		Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Merchant);
		AcceptOffer();
	}

	private void ClosePanel101AndSell()
	{
		Singleton<PanelManager>.Instance.TryToClosePanel((Panel)101);
		SellCarsMarkedA();
	}

	private void CloseReportResultAndSell()
	{
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_ABAAAB(Panel.ReportProblemResult);
		SellCarsMarkedC();
	}

	private void CloseFansBattleAndSell()
	{
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_AAABB(Panel.FansBattle);
		SellCarsMarkedB();
	}

	private void ClosePanel79AndSell()
	{
		Singleton<PanelManager>.Instance.TryToClosePanel((Panel)79);
		SellCarsUnmarked();
	}

	private void ClosePanelMinus55AndSell()
	{
		Singleton<PanelManager>.Instance.__BB_OBFUSCATOR_ABAAAB((Panel)(-55));
		SellCarsMarkedC2();
	}

	private void AcceptOffer()
	{
		Player.AddMoney(offerPrice);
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
			car.soldToMerchant = false;
			Singleton<CarSeller>.Instance.SellCar(car);
		}
	}

	private void SellCarsMarkedA()
	{
		Player.AddMoney(offerPrice);
		foreach (ParkingCar car in carsToSell)
		{
			car.soldToMerchant = true;
			Singleton<CarSeller>.Instance.__BB_OBFUSCATOR_AABBBB(car);
		}
	}

	private void SellCarsMarkedB()
	{
		Player.AddMoney(offerPrice);
		foreach (ParkingCar car in carsToSell)
		{
			car.soldToMerchant = true;
			Singleton<CarSeller>.Instance.__BB_OBFUSCATOR_BABBB(car);
		}
	}

	private void SellCarsMarkedC()
	{
		Player.AddMoney(offerPrice);
		foreach (ParkingCar car in carsToSell)
		{
			car.soldToMerchant = true;
			Singleton<CarSeller>.Instance.__BB_OBFUSCATOR_BBBBAB(car);
		}
	}

	private void SellCarsMarkedC2()
	{
		Player.AddMoney(offerPrice);
		foreach (ParkingCar car in carsToSell)
		{
			car.soldToMerchant = true;
			Singleton<CarSeller>.Instance.__BB_OBFUSCATOR_BBBBAB(car);
		}
	}

	private void RefreshMerchantVisible()
	{
		Singleton<Merchant>.Instance.__BB_OBFUSCATOR_BABBB();
		isVisible = true;
	}

	private void RefreshMerchantVisibleAlt()
	{
		Singleton<Merchant>.Instance.__BB_OBFUSCATOR_BABBB();
		isVisible = true;
	}

	private void RefreshMerchantHidden()
	{
		Singleton<Merchant>.Instance.__BB_OBFUSCATOR_BABBB();
		isVisible = false;
	}

	private void RefreshMerchantHiddenAlt()
	{
		Singleton<Merchant>.Instance.__BB_OBFUSCATOR_BABBB();
		isVisible = false;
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
		panel.transform.Find("Yes").GetComponent<Button>().onClick.AddListener(OnOfferAccepted);
		panel.transform.Find("No").GetComponent<Button>().onClick.AddListener(CloseMerchantPanel);
	}

	private void SetupOfferPanelAlt(GameObject panel)
	{
		panel.transform.Find("Wayne").GetComponent<TextMeshProUGUI>().text = GetOfferText();
		panel.transform.Find("y").GetComponent<Button>().onClick.AddListener(ClosePanel101AndSell);
		panel.transform.Find("leaderboardId").GetComponent<Button>().onClick.AddListener(CloseMerchantPanel);
	}

	private void SetupClassTextPanel(GameObject panel)
	{
		panel.transform.Find("Walker").GetComponent<TextMeshProUGUI>().text = BuildClassText();
		panel.transform.Find("com/google/android/gms/games/Games").GetComponent<Button>().onClick.AddListener(CloseFansBattleAndSell);
		panel.transform.Find(" ").GetComponent<Button>().onClick.AddListener(ClosePanelMinus101);
	}

	private void SetupUndergroundPanel(GameObject panel)
	{
		panel.transform.Find("QuickGame: Setting MinPlayersToStart = ").GetComponent<TextMeshProUGUI>().text = BuildUndergroundText();
		panel.transform.Find("ar-QA").GetComponent<Button>().onClick.AddListener(ClosePanel79AndSell);
		panel.transform.Find("Earnings from sales container").GetComponent<Button>().onClick.AddListener(ClosePanel127);
	}

	private void SetupUndergroundPanelAlt(GameObject panel)
	{
		panel.transform.Find("ar-YE").GetComponent<TextMeshProUGUI>().text = BuildUndergroundText();
		panel.transform.Find("+").GetComponent<Button>().onClick.AddListener(ClosePanel79AndSell);
		panel.transform.Find("Anderson").GetComponent<Button>().onClick.AddListener(ClosePanelMinus101);
	}

	private void SetupCallbackPanel(GameObject panel)
	{
		panel.transform.Find("Billy").GetComponent<TextMeshProUGUI>().text = BuildCallbackText();
		panel.transform.Find("Samuel").GetComponent<Button>().onClick.AddListener(ClosePanel79AndSell);
		panel.transform.Find("method").GetComponent<Button>().onClick.AddListener(ClosePanelMinus52);
	}

	private void SetupStandardPanel(GameObject panel)
	{
		panel.transform.Find("Czas przygotowania magazynu - permanentnie").GetComponent<TextMeshProUGUI>().text = BuildStandardText();
		panel.transform.Find(", defaulting to VideoCaptureMode.Unknown.").GetComponent<Button>().onClick.AddListener(CloseReportResultAndSell);
		panel.transform.Find(" Achievements").GetComponent<Button>().onClick.AddListener(ClosePanelMinus53);
	}

	private void SetupAdamPanel(GameObject panel)
	{
		panel.transform.Find(".HandleRoomResponse: Defaulting to no-op.").GetComponent<TextMeshProUGUI>().text = BuildAdamText();
		panel.transform.Find("\\u").GetComponent<Button>().onClick.AddListener(ClosePanelMinus55AndSell);
		panel.transform.Find("/companies/").GetComponent<Button>().onClick.AddListener(ClosePanelMinus38);
	}

	private void SetupLoyaltyPanel(GameObject panel)
	{
		panel.transform.Find(".mp3").GetComponent<TextMeshProUGUI>().text = BuildLoyaltyText();
		panel.transform.Find("application/json").GetComponent<Button>().onClick.AddListener(ClosePanel79AndSell);
		panel.transform.Find("Exception launching auth code request: ").GetComponent<Button>().onClick.AddListener(ClosePanelMinus38);
	}

	private void SetupAlanPanel(GameObject panel)
	{
		panel.transform.Find("Human resources/Training panel").GetComponent<TextMeshProUGUI>().text = BuildAlanText();
		panel.transform.Find("()Lcom/google/android/gms/common/api/PendingResult;").GetComponent<Button>().onClick.AddListener(OnOfferAccepted);
		panel.transform.Find("Natychmiastowe otrzymanie /1/").GetComponent<Button>().onClick.AddListener(CloseMerchantPanel);
	}

	private void SetupStoragePrestigePanel(GameObject panel)
	{
		panel.transform.Find(" calling auth callbacks with failure").GetComponent<TextMeshProUGUI>().text = BuildStoragePrestigeText();
		panel.transform.Find("Building GPG services, implicitly attempts silent auth").GetComponent<Button>().onClick.AddListener(ClosePanel79AndSell);
		panel.transform.Find("com.google.android.gms.ads.AdRequest$Builder").GetComponent<Button>().onClick.AddListener(ClosePanelMinus17);
	}
}
