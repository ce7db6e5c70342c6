/*
 * Holds one car design's type, status, parameter counts and upgrade levels, and derives its price
 * range and build time from them. The constructor sets the base price range from material cost
 * unless autoSetPrice is false or features is null; a null features is taken as Json.Net
 * deserialization. TryToSetCarPrice fills the range later only while both bounds are zero.
 * Json.Net serializes only id and the three level fields.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Production_line.OfflineIncome;
using Newtonsoft.Json;

public class CarInformation
{
	public CarInformation(CarType type, CarStatus status, Dictionary<CarParams, int> start, int id, bool autoSetPrice = true)
	{
		carType = type;
		carStatus = status;
		features = start;
		this.id = id;
		if (!ObjectCreatedInJsonDeserialization(start) && autoSetPrice)//not created by Json.Net with default constructor.
		{
			SetCarPrice();
		}
	}
	
	[JsonIgnore]
	public CarType carType;
	[JsonIgnore]
	public CarStatus carStatus;
	[JsonIgnore]
	public Dictionary<CarParams, int> features;
	[JsonIgnore]
	public long startMinPrice;
	[JsonIgnore]
	public long startMaxPrice;

	public int id;

	public int carValueLevel;
	public int projectDevelopmentLevel;
	public int carConstructionTimeLevel;
	
	
	public long GetPriceOfMaterials()
	{
		return Storehouse.Instance.GetPriceOfMaterialsNeededToBuildCar(features);
	}

	public void SetCarPrice()
	{
		// Example: materials 100 and multiplier 1.5 give 300; a 10 percent player bonus adds 30,
		// so min is 330 and max 660.
		startMinPrice =
			Convert.ToInt64(GetPriceOfMaterials() * 2 *
			                CompanyUpgrades.Instance.GetUpgradeMultiplier(CompanyUpgradeType.SellingCarsAtHigherPrices, false));
		startMinPrice += Convert.ToInt64(startMinPrice * (Player.Instance.percentOfIncreasePriceOfCars / 100f));
		startMaxPrice = startMinPrice * 2;
	}

	public void TryToSetCarPrice()
	{
		if (startMinPrice == 0 && startMaxPrice == 0)
		{
			SetCarPrice();
		}
	}

	public float AccelerationOfConstructionTime()
	{
		// Example: level 2 at 5 percent per level gives 0.9.
		return 1f -
		       carConstructionTimeLevel * Production.Instance.upgradeOfCarPercentForLevel / 100f;
	}

	public long MinPrice()
	{
		//upgrade production -> higher minPrice and maxPrice
		return Convert.ToInt64(startMinPrice +
		                       projectDevelopmentLevel * Production.Instance.upgradeOfCarPercentForLevel / 100f *
		                       startMinPrice);
	}

	public long MaxPrice()
	{
		//upgrade production -> higher minPrice and maxPrice
		return Convert.ToInt64(startMaxPrice +
		                       carValueLevel * Production.Instance.upgradeOfCarPercentForLevel / 100f * startMaxPrice);
	}

	public float GetCarConstructionTime()
	{
		// Throws if features lacks Taps.
		return ProductionController.Instance.numberOfStands * 3f *
		       features[CarParams.Taps];
	}
	
	private bool ObjectCreatedInJsonDeserialization(Dictionary<CarParams, int> start)
	{
		return start == null;
	}
}
