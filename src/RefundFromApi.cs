/*
 * One second after Start, requests a refund from ApiManager, parses the response into RefundJSON
 * and applies it to the player: company name, money, crystals, fans, a prestige level that is only
 * ever raised, completed car research and building levels.
 */
#pragma warning disable 618

using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections;

public class RefundFromApi : MonoBehaviour {

	/// <summary>
	/// Refund crystals and cars.
	/// </summary>
	void Start () {
		StartCoroutine (StartWithDelay (1));
	}

	IEnumerator StartWithDelay(float delay){
		yield return new WaitForSeconds (delay);
		ApiManager.Instance.GetRefund (OnRefundReceived);
	}

		void OnRefundReceived(JObject json){

			// JsonUtility fills RefundJSON fields by matching names, so the JObject is turned back
			// into a JSON string first.
			RefundJSON refund = JsonUtility.FromJson<RefundJSON> (json.ToString());
			ApplyRefund (refund);
		}

	void ApplyRefund(RefundJSON refund){

		if (!string.IsNullOrEmpty (refund.company_name)) {
			Player.Instance.company = refund.company_name;
			SaveGame.SaveString ("company", refund.company_name, false);
		}

		// Called once before each of the three Add calls, so each refunded amount is credited
		// without its payment animation.
		PaymentAnimation.Instance.DoNotShowNextAnimation ();
		Player.AddMoney (refund.money);

		PaymentAnimation.Instance.DoNotShowNextAnimation ();
		Player.AddCrystals (refund.crystals);

		PaymentAnimation.Instance.DoNotShowNextAnimation ();
		Player.AddFans (refund.fans);

		if (Player.Instance.prestige < refund.prestige_level) {
			Player.SetPrestige (refund.prestige_level);
		}
		// Completes development for indices 0 up to highest_car_researched minus 1, so a value of
		// 3 completes cars 0, 1 and 2.
		for (int i = 0; i < refund.highest_car_researched; i++) {
			StartCoroutine( Production.Instance.EndDevelopment (i,0f));
		}

		ApplyRefundForBuildings (refund);

	}

	void ApplyRefundForBuildings(RefundJSON refund){

			// Check if building was upgraded
			if (refund.highest_building_lvl >= 1) {

				// Sounds are muted for two seconds while the buildings below are completed and
				// upgraded in bulk.
				StartCoroutine (Sounds.Instance.DisableSoundsForATime (2));

				foreach (Stand stand in ProductionController.Instance.stands) {
					if (stand.state == StandState.Available || stand.state == StandState.Hidden ) {
						stand.BuildingCompleted ();
					}
					// Upgrades stop at the refunded level or at the maximum, whichever comes
					// first; a stand at level 1 with a target of 3 is upgraded twice.
					while (stand.level < refund.highest_building_lvl && !stand.IsAtMaxLevel ()) {					
						stand.UpgradingCompleted ();
					}
				}

				// Appearance updates are switched off while the parking is upgraded, then
				// refreshed once afterwards.
				Parking.Instance.appearance.updateAppearance = false;
				while (Parking.Instance.level < refund.highest_building_lvl && !Parking.Instance.IsAtMaxLevel ()) {
					Parking.Instance.UpgradingCompleted ();
				}

				Parking.Instance.appearance.updateAppearance = true;
				Parking.Instance.appearance.UpdateAppearance ();	

				while (Storehouse.Instance.level < refund.highest_building_lvl && !Storehouse.Instance.IsAtMaxLevel ()) {
					Storehouse.Instance.UpgradingCompleted ();
				}

			}	

	}

}
