/*
 * Holds one purchasable bonus, combining settings fixed in the constructor with a level and end
 * date read back from the player's state. Price and improvement both scale with level, and the
 * description flags depend on whether the description text contains + or %.
 */
using System;

public class Bonus
{
	public readonly string title;

	public readonly string description;

	public readonly BonusType type;

	public readonly BonusPriceType priceType;

	public readonly int price;

	public int level;

	public readonly int maxLevel;

	public DateTime endDate;

	public long moneyPrice;

	public readonly int feature;

	public readonly bool isPermanent;

	private readonly bool showAdditionalDescriptionAboutImprovement;

	private readonly bool showDescriptionOfAddedImprovementWithPercentageSign;

	public Bonus(string title, string description, BonusType type, BonusPriceType priceType, int price, int maxLevel, int feature)
	{
		this.title = title;
		this.description = description;
		this.type = type;
		this.priceType = priceType;
		this.price = price;
		// This partly built instance is passed to the player lookups, so maxLevel and feature
		// still hold their defaults during these calls.
		level = Singleton<Player>.Instance.GetBonusLevel(this);
		this.maxLevel = maxLevel;
		endDate = Singleton<Player>.Instance.GetBonusEndDate(this);
		this.feature = feature;
		showAdditionalDescriptionAboutImprovement = description.Contains("+");
		showDescriptionOfAddedImprovementWithPercentageSign = description.Contains("%");
		isPermanent = title.Contains("permanentnie");
	}

	public string GetDescriptionOfAddedImprovement()
	{
		string text = string.Empty;
		text += (showAdditionalDescriptionAboutImprovement ? "+" : string.Empty);
		text += feature * level;
		return text + (showDescriptionOfAddedImprovementWithPercentageSign ? "%" : string.Empty);
	}

	public int GetImprovement()
	{
		return feature * level;
	}

	/// <summary>
	/// Example with base price 10 at level 3: doubling gives 80, 1.5 gives 34 (33.75 rounded), +2
	/// gives 16 and +4 gives 22. Any other price type keeps 10.
	/// </summary>
	public int GetPrice()
	{
		if (priceType == BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByTwo)
		{
			return GetPrice(2f);
		}
		if (priceType == BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByOneAndAHalf)
		{
			return GetPrice(1.5f);
		}
		if (priceType == BonusPriceType.EachSubsequentAmountOfCrystalsAddedTwo)
		{
			return price + level * 2;
		}
		if (priceType == BonusPriceType.EachSubsequentAmountOfCrystalsAddedFour)
		{
			return price + level * 4;
		}
		return price;
	}

	private int GetPrice(float howManyTimesPriceIncreasesWithEachLevel)
	{
		return Convert.ToInt32(price * Math.Pow(howManyTimesPriceIncreasesWithEachLevel, level));
	}

	/// <summary>
	/// Only Integer and Percent bonuses can reach a maximum level, so every other type returns
	/// false.
	/// </summary>
	public bool MaxLevel()
	{
		return (type == BonusType.Integer || type == BonusType.Percent) && level >= maxLevel;
	}

	/// <summary>
	/// True only for temporary bonuses whose end date is now or later, compared against UTC.
	/// </summary>
	public bool ShouldDisplayRemainingTime()
	{
		return type == BonusType.TemporaryBonus && endDate >= DateTime.UtcNow;
	}

	public bool ShouldDisplayDescriptionOfAddedImprovement()
	{
		return (type == BonusType.Integer || type == BonusType.Percent) && level > 0;
	}
}
