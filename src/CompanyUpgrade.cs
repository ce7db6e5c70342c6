/*
 * Holds one company upgrade: its per-level bonus, price and localized text. Level starts at 1,
 * which means nothing is bought yet. GetAmount, GetAmountDescription and IsMaxLevel all read
 * level, so raising it changes all three.
 */
using System;
using I2.Loc;

public class CompanyUpgrade
{
    public CompanyUpgradeType type;
    public string title;
    private string _descriptionStringName;
    public readonly int maxLevel;
    public readonly int amount;
    public readonly int startPrice;
    public readonly UpgradePriceType priceType;
    public int level = 1;

    public CompanyUpgrade(CompanyUpgradeType type, string title, string descriptionStringName, int maxLevel, int amount, int startPrice, UpgradePriceType priceType)
    {
        this.type = type;
        this.title = title;
        this._descriptionStringName = descriptionStringName;
        this.maxLevel = maxLevel;
        this.amount = amount;
        this.startPrice = startPrice;
        this.priceType = priceType;
    }

    public int GetAmount()
    {
        // Level 1 gives zero; for example, amount 5 at level 3 gives 10.
        return amount * (level - 1);
    }

    public int GetPrice()
    {
        if (priceType == UpgradePriceType.EachSubsequentAmountOfCrystalsAddedOne)
            return startPrice + level;
        return startPrice;
    }

    public string GetDescription()
    {
        return string.Format(LocalizationManager.GetTextTranslation(_descriptionStringName), (amount > 0 ? "+" : string.Empty) + amount);
    }

    public string GetAmountDescription()
    {
        if (level <= 1)
            return string.Empty;
        return (amount > 0 ? "+" : string.Empty) + GetAmount() + (_descriptionStringName.Contains("%") ? "%" : string.Empty);
    }

    public bool IsMaxLevel()
    {
        // This is reached after maxLevel purchases, because level counts from 1.
        return level >= maxLevel + 1;
    }
}
