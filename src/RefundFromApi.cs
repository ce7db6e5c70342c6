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

			RefundJSON refId = JsonUtility.FromJson<RefundJSON> (json.ToString());
			ApplyRefund (refId);
		}

	void ApplyRefund(RefundJSON refundj){

		if (!string.IsNullOrEmpty (refundj.company_name)) {
			Player.Instance.company = refundj.company_name;
			SaveGame.SaveString ("company", refundj.company_name, false);
		}

		PaymentAnimation.Instance.DoNotShowNextAnimation ();
		Player.AddMoney (refundj.money);

		PaymentAnimation.Instance.DoNotShowNextAnimation ();
		Player.AddCrystals (refundj.crystals);

		PaymentAnimation.Instance.DoNotShowNextAnimation ();
		Player.AddFans (refundj.fans);

		if (Player.Instance.prestige < refundj.prestige_level) {
			Player.SetPrestige (refundj.prestige_level);
		}
		for (int i = 0; i < refundj.highest_car_researched; i++) {
			StartCoroutine( Production.Instance.EndDevelopment (i,0f));
		}

		ApplyRefundForBuildings (refundj);

	}

	void ApplyRefundForBuildings(RefundJSON refundj){

			// Check if building was upgraded
			if (refundj.highest_building_lvl >= 1) {

				StartCoroutine (Sounds.Instance.DisableSoundsForATime (2));

				foreach (Stand stand in ProductionController.Instance.stands) {
					if (stand.state == StandState.Available || stand.state == StandState.Hidden ) {
						stand.BuildingCompleted ();
					}
					while (stand.level < refundj.highest_building_lvl && !stand.IsAtMaxLevel ()) {					
						stand.UpgradingCompleted ();
					}
				}

				Parking.Instance.appearance.updateAppearance = false;
				while (Parking.Instance.level < refundj.highest_building_lvl && !Parking.Instance.IsAtMaxLevel ()) {
					Parking.Instance.UpgradingCompleted ();
				}

				Parking.Instance.appearance.updateAppearance = true;
				Parking.Instance.appearance.UpdateAppearance ();	

				while (Storehouse.Instance.level < refundj.highest_building_lvl && !Storehouse.Instance.IsAtMaxLevel ()) {
					Storehouse.Instance.UpgradingCompleted ();
				}

			}	

	}

}
