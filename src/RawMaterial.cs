/*
 * Tracks the stock and price of one raw material identified by its 1-based number, which also
 * selects its production stand. On start it registers with the storehouse and loads its saved
 * quantity. Add changes the quantity, updates that stand's state, may start a subassembly for
 * material 1, and saves the quantity. Substract routes through Add.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RawMaterial : MonoBehaviour
{
	public int number;
	[HideInInspector]
	public int quantity;
	public int price;

	void Start()
	{
		// The storehouse keys this object by number-1, while saved data below is keyed by number.
		Singleton<Storehouse>.Instance.rawMaterials.Add(number-1, this);
		quantity = Singleton<Player>.Instance.GetRawMaterialQuantity(number);
		// Only material 1 feeds the first stand, so only it tries to start production, after 2.5
		// seconds.
		if(number == 1)
			StartCoroutine(TryToCreateNewSubassembly(2.5f));
	}

	public int PriceSell()
	{
		// Sells for 35% of the current scaled price, e.g. price 100 with all factors 1 gives 35.
		return Mathf.RoundToInt(GetPrice() * 0.35f);
	}

	public int GetPrice(bool isTutorial = false)
	{
		if(isTutorial)
			return System.Convert.ToInt32(price);
		return System.Convert.ToInt32(price * Singleton<Bonuses>.Instance.GetReducingPriceOfRawMaterials() * Singleton<CompanyUpgrades>.Instance.GetUpgradeMultiplier(CompanyUpgradeType.CheaperRawMaterials) * Singleton<PowerupsController>.Instance.GetCheaperRawMaterialsFactor());
	}

	public void Add(int q)
	{
		Stand stand = Singleton<ProductionController>.Instance.stands[(number-1)];

		// Stands still Available or Hidden ignore quantity changes entirely.
		if(stand.state == StandState.Available || stand.state == StandState.Hidden)
			return;

		quantity += q;

		StartCoroutine(TryToCreateNewSubassembly());

		if(!Singleton<Storehouse>.Instance.IsThereEnoughMaterials(number))
		{
			stand.appearance.VisualizeState(false);
		}
		else
		{
			if(stand.state == StandState.NoMaterials)
			{
				if(stand.subassembly == null)
				{
					// An empty stand becomes Ready and may pull a finished subassembly from the
					// previous stand.
					stand.ChangeState(StandState.Ready);
					Stand prevStand = Singleton<ProductionController>.Instance.GetPreviousStand(number);
					if(!stand.IsFirstStand() && prevStand != null && prevStand.subassembly != null && prevStand.productionTaps >= prevStand.productionTapsNeeded)
					{
						prevStand.ContinueWorkOfProductionLine();
					}
				}
				else
				{
					stand.ChangeState(StandState.Production);
				}
			}
		}

		// Negative amounts from Substract skip the forklift and the purchase sound.
		if(q >= 0)
		{
			Singleton<Forklift>.Instance.TryToDrive();
			Singleton<Sounds>.Instance.PlaySound(SoundName.MaterialBought);
		}

		Singleton<ProductionController>.Instance.UpdateQuickButtonsForAllStands();

		if(Singleton<Storehouse>.Instance.data.rawMaterials.ContainsKey(number))
			Singleton<Storehouse>.Instance.data.rawMaterials[number] = quantity;
		else
			Singleton<Storehouse>.Instance.data.rawMaterials.Add(number, quantity);
		Singleton<Player>.Instance.SaveStorehouse(Singleton<Storehouse>.Instance.data);
	}

	public void Substract(int q, bool playSound = true)
	{
		// Removal is clamped: quantity 3 and q 5 calls Add(-3), leaving 0.
		if(quantity - q < 0)
			Add(-quantity);
		else
			Add(-q);

		if(playSound)
			Singleton<Sounds>.Instance.PlaySound(SoundName.MaterialSold);
	}

	IEnumerator TryToCreateNewSubassembly(float delay = 0)
	{
		if(delay > 0)
			yield return new WaitForSeconds(delay);

		Stand firstStand = Singleton<ProductionController>.Instance.stands[(number-1)];
		if(number == 1 && Singleton<Storehouse>.Instance.IsThereEnoughMaterials(1))
		{
			if(firstStand.state == StandState.Ready || firstStand.state == StandState.NoMaterials)
			{
				if(Singleton<ProductionController>.Instance.stands[(0)].subassembly == null)
				{
					StartCoroutine(Singleton<Subassemblies>.Instance.CreateNewSubassembly());
				}
			}
		}
	}
}
