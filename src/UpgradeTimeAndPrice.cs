/*
 * Computes the money cost, upgrade time and crystal skip cost of upgrading a stand or a
 * parking/storehouse at a given level. Prices and times are recursive: level 1 sets a base, and
 * each higher level multiplies the previous value by a factor chosen by its level band. The
 * level-1 times are scaled by a Bonuses value, and the public prices by a PowerupsController
 * factor.
 */
using System;

public class UpgradeTimeAndPrice : Singleton<UpgradeTimeAndPrice>
{
	/// <summary>
	/// Level 1 costs 1000, so level 3 is 1000 × 1.8 × 1.8 = 3240; level must be at least 1, since
	/// lower levels never reach the base case.
	/// </summary>
	public double ParkingAndStorehouseUpgradePrice(int level)
	{
		double result;
		if (level == 1)
		{
			result = 1000.0;
		}
		else if (level >= 2 && level <= 9)
		{
			result = this.ParkingAndStorehouseUpgradePrice(level - 1) * 1.8;
		}
		else if (level >= 10 && level <= 19)
		{
			result = this.ParkingAndStorehouseUpgradePrice(level - 1) * 1.5;
		}
		else if (level >= 20 && level <= 29)
		{
			result = this.ParkingAndStorehouseUpgradePrice(level - 1) * 1.3;
		}
		else if (level >= 20 && level <= 39)
		{
			result = this.ParkingAndStorehouseUpgradePrice(level - 1) * 1.2;
		}
		else
		{
			result = this.ParkingAndStorehouseUpgradePrice(level - 1) * 1.15;
		}
		return result;
	}

	/// <summary>
	/// The cost rises in bands of ten levels: level 15 costs 5, and level 41 or higher costs 20.
	/// </summary>
	public int AmountOfCrystalsToSkipUpgradeOfParkingOrStorehouse(int level)
	{
		if (level <= 10)
		{
			return 3;
		}
		if (level <= 20)
		{
			return 5;
		}
		if (level <= 30)
		{
			return 10;
		}
		if (level <= 40)
		{
			return 15;
		}
		return 20;
	}

	public float GetStandUpgradeTime(int level)
	{
		// The bonus is applied only here, and every higher level inherits it through the recursive
		// multiplication.
		if (level == 1)
		{
			return 180f * Singleton<Bonuses>.Instance.GetReduceConstrucionTime();
		}
		if (level >= 2 && level <= 4)
		{
			return this.GetStandUpgradeTime(level - 1) * 2.8000000761032104f;
		}
		if (level >= 5 && level <= 9)
		{
			return this.GetStandUpgradeTime(level - 1) * 1.4f;
		}
		if (level >= 10 && level <= 14)
		{
			return this.GetStandUpgradeTime(level - 1) * 1.2f;
		}
		return this.GetStandUpgradeTime(level - 1) * 1.1f;
	}

	public float GetParkingAndStorehouseUpgradeTime(int level)
	{
		if (level == 1)
		{
			return 120f * Singleton<Bonuses>.Instance.GetReduceConstrucionTime();
		}
		if (level >= 2 && level <= 9)
		{
			return this.GetParkingAndStorehouseUpgradeTime(level - 1) * 1.7f;
		}
		if (level >= 10 && level <= 19)
		{
			return this.GetParkingAndStorehouseUpgradeTime(level - 1) * 1.2f;
		}
		return this.GetParkingAndStorehouseUpgradeTime(level - 1) * 1.05f;
	}

	public long GetParkingAndStorehouseUpgradePrice(int level)
	{
		// The raw price is truncated to a whole number before the powerup factor scales it.
		return Convert.ToInt64((long)this.ParkingAndStorehouseUpgradePrice(level) * Singleton<PowerupsController>.Instance.GetCheaperBuildingsUpgradeFactor());
	}

	/// <summary>
	/// This uses the same recursive scheme with steeper early factors, so level 3 is 1000 × 3 × 3 =
	/// 9000.
	/// </summary>
	private double StandUpgradePrice(int level)
	{
		double result;
		if (level == 1)
		{
			result = 1000.0;
		}
		else if (level >= 2 && level <= 4)
		{
			result = this.StandUpgradePrice(level - 1) * 3.0;
		}
		else if (level >= 5 && level <= 9)
		{
			result = this.StandUpgradePrice(level - 1) * 2.3;
		}
		else if (level >= 10 && level <= 14)
		{
			result = this.StandUpgradePrice(level - 1) * 2.0;
		}
		else if (level >= 15 && level <= 19)
		{
			result = this.StandUpgradePrice(level - 1) * 1.6;
		}
		else
		{
			result = this.StandUpgradePrice(level - 1) * 1.3;
		}
		return result;
	}

	public long GetStandUpgradePrice(int level)
	{
		return Convert.ToInt64((long)this.StandUpgradePrice(level) * Singleton<PowerupsController>.Instance.GetCheaperBuildingsUpgradeFactor());
	}

	/// <summary>
	/// The bands end at levels 4, 9, 14 and 19, the same as the stand price bands.
	/// </summary>
	public int AmountOfCrystalsToSkipUpgradeOfStand(int level)
	{
		if (level <= 4)
		{
			return 3;
		}
		if (level <= 9)
		{
			return 5;
		}
		if (level <= 14)
		{
			return 10;
		}
		if (level <= 19)
		{
			return 15;
		}
		return 20;
	}
}
