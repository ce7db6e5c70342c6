/*
 * Fills one car's container in the car list according to the car's status, and wires the
 * container's buttons to production actions. The container holds four sections: prestige,
 * development available, development in progress and developed. For a given status, three of them
 * are destroyed and the remaining one is filled with text, prices and listeners. Buttons can start
 * development, open the car's upgrades, or pick the car for manufacturing and then close the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using Assets.Scripts.Production_line.OfflineIncome;

public partial class ProductionPanel : Singleton<ProductionPanel>
{
	[HideInInspector]
	public float upgradeOfCarPercentForLevel = 5f;
	private List<int> arrowsAnimationsForCar = new List<int> ();
	private List<string> fluctuationAnimationsList = new List<string> ();
	private string promotionAnimationState = "Pulse not loop";
	private float animationSpeed = 1f;
	
	/// <summary>
	/// The sender is ignored. The method closes the all-cars panel through PanelManager and then
	/// hides it here.
	/// </summary>
	private void StartProductionPanel (GameObject sender)
	{
		Singleton<PanelManager>.Instance.TryToClosePanel(Panel.AllCars);
		ShowAllCarsPanel (false);
	}

	/// <summary>
	/// Expects child objects named exactly as looked up below. A missing one makes Find return
	/// null, and the following gameObject access throws.
	/// </summary>
	private void InformationInCarContainer (CarInformation car, GameObject carContainer)
	{
		float secondsInHour = 60 * 60;
		// Development prices are stored in scaled-down form and scaled back up to a whole money
		// amount, e.g. 2.5 becomes 2,500,000.
		float priceMultiplierBecauseOfUsingDouble = 1.0E+06f;
		GameObject prestige = carContainer.transform.Find ("Prestige").gameObject;
		GameObject developmentAvailable = carContainer.transform.Find ("Development available").gameObject;
		GameObject developmentInProgress = carContainer.transform.Find ("Development in progress").gameObject;
		GameObject developed = carContainer.transform.Find ("Developed").gameObject;
		
		// Stored development times are in hours, so 2 becomes 7200 seconds.
		float realTimeOfDevelopment = Singleton<Production>.Instance.timeOfDevelopment [car.id] * secondsInHour;
		
		// With the testing flag set, every development lasts 5 seconds whatever the stored time.
		if (Singleton<Testing>.Instance != null && Singleton<Testing>.Instance.shorterTime) {
			realTimeOfDevelopment = 5f;
		}
		
		long priceOfDevelop = System.Convert.ToInt64 (Singleton<Production>.Instance.priceOfDevelopment [car.id] * priceMultiplierBecauseOfUsingDouble);
		
		if (car.carStatus == CarStatus.TooLowPrestige) {
			Destroy (developmentAvailable);
			Destroy (developmentInProgress);
			Destroy (developed);
			prestige.transform.Find ("Requirements").GetComponent<TextMeshProUGUI> ().text =
				LocalizationManager.GetTextTranslation ("Wymagania") + ": " + LocalizationManager.GetTextTranslation ("Prestiż") + " " +
				Singleton<Production>.Instance.prestigeRequired [car.id].ToString ();
		} else if (car.carStatus == CarStatus.CanBeDeveloped) {
			Destroy (prestige);
			Destroy (developmentInProgress);
			Destroy (developed);
			// Shows the duration in the format produced by
			// DisplayedLeftTime.WithoutSquareBracketsAndWithoutZeros.
			developmentAvailable.transform.Find ("Development time").GetComponent<TextMeshProUGUI> ().text =
				LocalizationManager.GetTextTranslation ("Czas badania:") + " " + DisplayedLeftTime.WithoutSquareBracketsAndWithoutZeros (realTimeOfDevelopment).ToString ();

			developmentAvailable.transform.Find ("Develop button/Price").GetComponent<TextMeshProUGUI> ().text =
				DisplayedAmount.GetDisplayedAmount (priceOfDevelop) + Sprites.moneySprite;
				
			Button developButton = developmentAvailable.transform.Find ("Develop button").GetComponent<Button> ();
			// The listener captures the id, duration and price computed at build time, so later
			// changes to them don't reach this button.
			developButton.onClick.AddListener (
				delegate {
					Singleton<Production>.Instance.StartDevelopment (car.id, realTimeOfDevelopment, priceOfDevelop);				
				}
			);
			
			// The PayButton gets the same money price that StartDevelopment receives.
			PayButton developPay = developButton.gameObject.AddComponent<PayButton> ();
			developPay.SetTypeAndPrice (PayButtonType.Money, priceOfDevelop);
		} else if (car.carStatus == CarStatus.DevelopmentInProgress) {
			Destroy (prestige);
			Destroy (developmentAvailable);
			Destroy (developed);
			Slider slider = developmentInProgress.transform.Find ("Time left").GetComponent<Slider> ();
			Text text = developmentInProgress.transform.Find ("Time left/Text").GetComponent<Text> ();
			// The start time is derived by subtracting the duration from the stored end time. The
			// coroutine uses both to move the slider and update the text.
			StartCoroutine (this.UpdateDevelopment (realTimeOfDevelopment, Singleton<Production>.Instance.endOfDevelopment [car.id].AddSeconds (-realTimeOfDevelopment), slider, text));
		} else {
			Destroy (prestige);
			Destroy (developmentAvailable);
			Destroy (developmentInProgress);
			developed.transform.Find ("Image/Car image").GetComponent<Image> ().sprite = Singleton<Production>.Instance.GetCarSprite (car.id);
			GameObject information = developed.transform.Find ("Information").gameObject;
			information.transform.Find ("Car type").GetComponent<TextMeshProUGUI> ().text = LocalizationManager.GetTextTranslation ("Typ:") + " " +
				Singleton<Production>.Instance.GetHumanizedCarType (car);
			
			// Collects required amounts from every feature except Taps, in the dictionary's
			// enumeration order. Position i is then shown for raw material i.
			List<int> neededMats = new List<int> ();
			foreach (KeyValuePair<CarParams, int> feature in car.features) {
				if (feature.Key != CarParams.Taps) {
					neededMats.Add (feature.Value);
				}
			}
			
			// Writes to every second child (indices 0, 2, 4, ...). If fewer than
			// rawMaterials.Count non-Taps features exist, indexing neededMats throws.
			for (int i = 0; i < Singleton<Storehouse>.Instance.rawMaterials.Count; i++) {
				information.transform.Find ("Materials container").transform.GetChild (i * 2).GetComponent<Text> ().text =
					neededMats [i].ToString () + "x";
			}
			
			developed.transform.Find ("Selling price").GetComponent<TextMeshProUGUI> ().text =
				LocalizationManager.GetTextTranslation ("Cena sprzedaży:") + " " + DisplayedAmount.GetDisplayedAmount (car.MinPrice ())
				+ " - " + DisplayedAmount.GetDisplayedAmount (car.MaxPrice ()) + Sprites.moneySprite;
				
				developed.transform.Find ("Buttons/Upgrades").GetComponent<Button> ().onClick.AddListener (delegate {
					Singleton<PanelManager>.Instance.TryToClosePanel (Panel.AllCars);
					ShowUpgradesOfCarPanel (car);
				});
			Button manufactured = developed.transform.Find ("Buttons/Manufactured").GetComponent<Button> ();
			// For the car currently in production, the "Production off" marker is removed and the
			// button is disabled. Otherwise, the "Production on" marker is removed.
			if (Singleton<Production>.Instance.currentlyManufacturedCar == car) {
				Destroy (developed.transform.Find ("Production off").gameObject);
				manufactured.interactable = false;
				(manufactured.transform.Find ("Text").GetComponent<TextMeshProUGUI> ()).text = LocalizationManager.GetTextTranslation ("Produkowany");
			} else {
				Destroy (developed.transform.Find ("Production on").gameObject);
				manufactured.interactable = true;
				(manufactured.transform.Find ("Text").GetComponent<TextMeshProUGUI> ()).text =
					LocalizationManager.GetTextTranslation ("Produkuj");
				// Picking the car also closes the list through StartProductionPanel.
				manufactured.onClick.AddListener (delegate {
					Singleton<Production>.Instance.SetCurrentlyManufacturedCar (car);
					StartProductionPanel (null);
				});
			}
			FlashAnimation (car.id, developed);
		}
	}

	/// <summary>
	/// Asks the tutorial to hide its Production step, if shown.
	/// </summary>
	private static void HideProductionTutorial ()
	{
		Singleton<Tutorial>.Instance.TryToHide (TutorialStep.Production);
	}
}
