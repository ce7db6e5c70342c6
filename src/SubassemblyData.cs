/*
 * Serializable per-subassembly record that derives a built flag and a sale price, and counts how
 * often materials were subtracted.
 */
using System;
using UnityEngine;

[Serializable]
public class SubassemblyData
{
	public bool WasBuilt()
	{
		return this.upgradeLevel == 5;
	}

	public long GetPrice()
	{
		// Price is twice the material cost, so 150 gives 300.
		return Mathf.RoundToInt((float)(this.priceOfMaterials * 2L));
	}

	public void OnMaterialsWereSubtracted()
	{
		this.materialsWereSubtracted = true;
		// The counter grows on every call, while the flag only records that at least one call
		// happened.
		this.howManyTimesMaterialsWereSubtracted++;
	}

	public int id;

	public SubassemblyState state;

	public int upgradeLevel;

	public CarInformation carInformation;

	public int idealPoints;

	public int targetWaypoint;

	public bool skipRestOfStands;

	public bool wasPaid;

	public long priceOfMaterials;

	public bool materialsWereSubtracted;

	public int howManyTimesMaterialsWereSubtracted;
}
