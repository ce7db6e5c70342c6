/*
 * Builds the catalogue of shop bonuses, turns their levels into multipliers that other systems
 * read, and handles buying them. Start takes the bonus data object from Player and fills the list;
 * each getter finds a "- do prestiżu" entry by title and adds its improvement to that of the entry
 * right after it. AddListenerToBuyButton wires each shop button to a handler that changes a level
 * or an end date. The handler writes the change into bonusesData through SaveBonus, then hands the
 * data back to Player. The timed earnings bonus keeps two things that must stay in step: one
 * shared finish time in bonusesData and an end date on each bonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Bonuses : Singleton<Bonuses>
{
    /// <summary>
    /// Filled only in Start, so every getter below fails if it is called before Start has run.
    /// </summary>
    [HideInInspector]
    public List<Bonus> bonuses;
    /// <summary>
    /// Taken from Player in Start; each change is written here and then passed back through
    /// Player.SaveBonuses.
    /// </summary>
    BonusesData bonusesData;

    /// <summary>
    /// These titles are used both to build the Bonus entries and as switch and if keys in CanBuy
    /// and AddListenerToBuyButton, so renaming one in only one place makes the lookup silently fall
    /// through to the default branch.
    /// </summary>
    const string bonusToEarnings = "Bonus do zarobków";
    const string bonusToEarningsForOneHour = "Bonus do zarobków na 1h";
    const string bonusToEarningsForFourHours = "Bonus do zarobków na 4h";
    const string bonusToEarningsForEightHours = "Bonus do zarobków na 8h";
    const string incomeForOneHour = "Zarobek za 1h";
    const string incomeForThreeHours = "Zarobek za 3h";
    const string incomeForSixHours = "Zarobek za 6h";
    const string addedStorehouseUpgrade = "Ulepszenie magazynu";
	/// <summary>
	/// While the earnings bonus is active, prices and instant income are multiplied by this. For
	/// example, a price of 500 becomes 1000.
	/// </summary>
	[HideInInspector]
	public int bonusToEarningsMultiplier = 2;
	[HideInInspector]
	public DateTime timeWhenBonusToEarningsWillFinish
	{
		get { return bonusesData.timeWhenBonusToEarningsWillFinish; }
	}
	/// <summary>
	/// Used only when the Testing flag is set. For example, 4 hours becomes 0.004 h, about 14.4
	/// seconds.
	/// </summary>
	double shorterTimeDivisor = 1000;

	void Start ()
    {
        bonusesData = Singleton<Player>.Instance.bonusesData;

        bonuses = new List<Bonus>();

        // Order matters here: GetBonusesImprovement reads index and index + 1, so each "- do
        // prestiżu" entry must be followed directly by its "- permanentnie" partner with the same
        // prefix.
        bonuses.Add(new Bonus(bonusToEarnings, "Zwiększ zarobki o 100% przez 4 godziny (maks. 8h)", BonusType.BonusToEarnings, BonusPriceType.Advertisement, 0, 1, 100));
        bonuses.Add(new Bonus("Siła kliknięć gracza - do prestiżu", "Kupno zwiększa bonus o: +1 kliknięcie", BonusType.Integer, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByOneAndAHalf, 15, 10, 1));
        bonuses.Add(new Bonus("Siła kliknięć gracza - permanentnie", "Kupno zwiększa bonus o: +1 kliknięcie", BonusType.Integer, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByOneAndAHalf, 60, 10, 1));
        bonuses.Add(new Bonus("Zwiększenie jakości stanowisk - do prestiżu", "Kupno zwiększa bonus o: +5%", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByTwo, 10, 2, 5));
        bonuses.Add(new Bonus("Zwiększenie jakości stanowisk - permanentnie", "Kupno zwiększa bonus o: +5%", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByTwo, 40, 2, 5));
        bonuses.Add(new Bonus("Ulepszenie magazynu - do prestiżu", "Kupno zwiększa bonus o: +10 pojemności", BonusType.Integer, BonusPriceType.EachSubsequentAmountOfCrystalsAddedTwo, 4, 20, 10));
        bonuses.Add(new Bonus("Ulepszenie magazynu - permanentnie", "Kupno zwiększa bonus o: +10 pojemności", BonusType.Integer, BonusPriceType.EachSubsequentAmountOfCrystalsAddedFour, 16, 20, 10));
        bonuses.Add(new Bonus("Szybsza sprzedaż samochodów - do prestiżu", "Kupno zwiększa bonus o: +10% szybkości", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByTwo, 25, 2, 10));
        bonuses.Add(new Bonus("Szybsza sprzedaż samochodów - permanentnie", "Kupno zwiększa bonus o: +10% szybkości", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByTwo, 100, 2, 10));
        bonuses.Add(new Bonus("Czas przygotowania magazynu - do prestiżu", "Kupno zmniejsza czas przygotowania produktu z magazynu o: -3%", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByOneAndAHalf, 5, 10, -3));
        bonuses.Add(new Bonus("Czas przygotowania magazynu - permanentnie", "Kupno zmniejsza czas przygotowania produktu z magazynu o: -3%", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByOneAndAHalf, 15, 10, -3));
        bonuses.Add(new Bonus("Czas oceny auta - do prestiżu", "Kupno zmniejsza czas potrzebny do oceny auta o: -3%", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByOneAndAHalf, 5, 10, -3));
        bonuses.Add(new Bonus("Czas oceny auta - permanentnie", "Kupno zmniejsza czas potrzebny do oceny auta o: -3%", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByOneAndAHalf, 15, 10, -3));
        bonuses.Add(new Bonus("Zmniejszenie ceny surowców - do prestiżu", "Kupno zwiększa bonus o: -5% ceny surowców", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByTwo, 15, 3, -5));
        bonuses.Add(new Bonus("Zmniejszenie ceny surowców - permanentnie", "Kupno zwiększa bonus o: -5% ceny surowców", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByTwo, 60, 3, -5));
        bonuses.Add(new Bonus("Więcej fanów z zadań - do prestiżu", "Kupno zwiększa bonus o: +10% fanów z zadań", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByTwo, 5, 5, 10));
        bonuses.Add(new Bonus("Więcej fanów z zadań - permanentnie", "Kupno zwiększa bonus o: +10% fanów z zadań", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByTwo, 12, 5, 10));
        bonuses.Add(new Bonus(bonusToEarningsForOneHour, "Zwiększ zarobki o 100% przez 1 godzinę", BonusType.BonusToEarnings, BonusPriceType.FixedNumberOfCrystals, 10, 1, 1));
        bonuses.Add(new Bonus(bonusToEarningsForFourHours, "Zwiększ zarobki o 100% przez 4 godziny", BonusType.BonusToEarnings, BonusPriceType.FixedNumberOfCrystals, 50, 1, 4));
        bonuses.Add(new Bonus(bonusToEarningsForEightHours, "Zwiększ zarobki o 100% przez 8 godzin", BonusType.BonusToEarnings, BonusPriceType.FixedNumberOfCrystals, 110, 1, 8));
        bonuses.Add(new Bonus(incomeForOneHour, "Natychmiastowe otrzymanie /1/", BonusType.Money, BonusPriceType.FixedNumberOfCrystals, 30, 1, 1));
        bonuses.Add(new Bonus(incomeForThreeHours, "Natychmiastowe otrzymanie /1/", BonusType.Money, BonusPriceType.FixedNumberOfCrystals, 80, 1, 3));
        bonuses.Add(new Bonus(incomeForSixHours, "Natychmiastowe otrzymanie /1/", BonusType.Money, BonusPriceType.FixedNumberOfCrystals, 150, 1, 6));
        bonuses.Add(new Bonus("Zmniejsz czas budowy - do prestiżu", "Kupno zwiększa bonus o: -10% czasu budowy", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByTwo, 30, 2, -10));
        bonuses.Add(new Bonus("Zmniejsz czas budowy - permanentnie", "Kupno zwiększa bonus o: -10% czasu budowy", BonusType.Percent, BonusPriceType.EachSubsequentAmountOfCrystalsMultipliedByTwo, 120, 2, -10));



    }
    
    public long GetBonusToEarningsPrice(long price)
    {
        return price * (BonusToEarningsIsOn() ? bonusToEarningsMultiplier : 1);
    }

    public int GetAddedWorkStationQuality()
    {
        return GetBonusesImprovement(GetBonusIndex("Zwiększenie jakości stanowisk"));
    }

    public int GetPlayersTapingPower()
    {
        return GetBonusesImprovement(GetBonusIndex("Siła kliknięć gracza"));
    }

    public int GetAddedStorehouseUpgrade()
    {
        return GetBonusesImprovement(GetBonusIndex(addedStorehouseUpgrade));
    }

    public float GetSpeedingUpCarSales()
    {
        // Subtracts the combined improvement. If the two entries sum to 20, the factor is 0.8.
        return (100 - GetBonusesImprovement(GetBonusIndex("Szybsza sprzedaż samochodów"))) / 100f;
    }

    public float GetReduceTimeOfProductPreparationInStorehouse()
    {
        // Adds the combined improvement. If the two entries sum to -6, the factor is 0.94. The
        // methods below use the same shape.
        return (100 + GetBonusesImprovement(GetBonusIndex("Czas przygotowania magazynu"))) / 100f;
    }
    
    public float GetReduceQualityControlTime()
    {
        return (100 + GetBonusesImprovement(GetBonusIndex("Czas oceny auta"))) / 100f;
    }

    public float GetReducingPriceOfRawMaterials()
    {
        return (100 + GetBonusesImprovement(GetBonusIndex("Zmniejszenie ceny surowców"))) / 100f;
    }

    public float GetMoreFansForTasks()
    {
        return (100 + GetBonusesImprovement(GetBonusIndex("Więcej fanów z zadań"))) / 100f;
    }

    public float GetReduceConstrucionTime()
    {
        return (100 + GetBonusesImprovement(GetBonusIndex("Zmniejsz czas budowy"))) / 100f;
    }
    public bool BonusToEarningsIsOn()
    {
        // The bonus counts as active up to and including the stored finish time. The default
        // DateTime is always in the past, which reads as off.
        return timeWhenBonusToEarningsWillFinish >= DateTime.UtcNow;
    }
	public long GetIncome(int hours)
	{
		var mostExpensiveCar = Singleton<Production>.Instance.GetMostExpensiveCars(1)[0];
		float secondsInHour = 3600;
		// Counts how many of the most expensive car could be built in the given hours. For
		// example, 1 hour with a 40 s construction time gives 90. Convert.ToInt64 rounds the float
		// result to the nearest whole number.
		long hits = Convert.ToInt64(hours * secondsInHour / mostExpensiveCar.GetCarConstructionTime());
		return mostExpensiveCar.MinPrice() * hits * (BonusToEarningsIsOn() ? bonusToEarningsMultiplier : 1);
	}

	private void AddBonusToEarningsTime(double hours)
	{
		// If the bonus has already expired, the count restarts from now, so hours are not added
		// onto a past time. Otherwise they stack: 1 h left plus 4 h gives 5 h.
		if (timeWhenBonusToEarningsWillFinish < DateTime.UtcNow)
			bonusesData.timeWhenBonusToEarningsWillFinish = DateTime.UtcNow;

		bonusesData.timeWhenBonusToEarningsWillFinish = timeWhenBonusToEarningsWillFinish.AddHours(hours);

		// The countdown coroutine starts only when the panel reports it should show the time left.
		if (Singleton<BonusesPanel>.Instance.ShouldShowBonusToEarningsTimeLeft())
			StartCoroutine(Singleton<BonusesPanel>.Instance.UpdateBonusToEarningsTimeLeft());

		Singleton<Player>.Instance.SaveBonuses(bonusesData);
	}

	private double GetBonusDuration(double hours)
	{
		// The null check lets this run in scenes without a Testing instance.
		if (Singleton<Testing>.Instance != null && Singleton<Testing>.Instance.shorterTime)
			hours /= shorterTimeDivisor;

		return hours;
	}

	/// <summary>
	/// Extends both the shared finish time and this bonus's own end date, stacking onto whatever
	/// time is left. CanBuy limits this so the remaining time is at most 4 h before buying, which
	/// caps the total at 8 h.
	/// </summary>
	private void ExtendBonusToEarnings(Bonus bonus, double hours)
	{
		hours = GetBonusDuration(hours);
		AddBonusToEarningsTime(hours);

		if (bonus.endDate < DateTime.UtcNow)
			bonus.endDate = DateTime.UtcNow;

		bonus.endDate = bonus.endDate.AddHours(hours);
		SaveBonus(bonus);
	}

	/// <summary>
	/// Unlike the extend path, the bonus's own end date is set from now. CanBuy only allows this
	/// once the previous end date has passed.
	/// </summary>
	private void BuyBonusToEarnings(Bonus bonus, double hours)
	{
		hours = GetBonusDuration(hours);
		AddBonusToEarningsTime(hours);
		bonus.endDate = DateTime.UtcNow.AddHours(hours);
		SaveBonus(bonus);
	}

    /// <summary>
    /// Non-permanent bonuses with a level drop back to 0. Any other bonus with a future end date
    /// has it cleared, and permanent bonuses keep their level. After the loop, the shared earnings
    /// finish time is cleared too, so BonusToEarningsIsOn returns false.
    /// </summary>
    public void ResetNonPermanentBonuses()
    {
        foreach (Bonus bonus in bonuses)
        {
            if (bonus.level != 0 && !bonus.isPermanent)
            {
                bonus.level = 0;
                SaveBonus(bonus);
            }
            else if(bonus.endDate > DateTime.UtcNow)
            {
                bonus.endDate = default(DateTime);
                SaveBonus(bonus);
            }
        }

        bonusesData.timeWhenBonusToEarningsWillFinish = default(DateTime);

        Singleton<Player>.Instance.SaveBonuses(bonusesData);
    }

    public bool CanBuy(Bonus bonus)
    {

        switch (bonus.title)
        {
            case bonusToEarnings:
                // The duration goes through GetBonusDuration, so in test mode the 4 h window
                // shrinks the same way purchases do.
                return bonus.endDate <= DateTime.UtcNow.AddHours(GetBonusDuration(4));
            case bonusToEarningsForOneHour:
            case bonusToEarningsForFourHours:
            case bonusToEarningsForEightHours:
                return bonus.endDate < DateTime.UtcNow;
            case incomeForOneHour:
            case incomeForThreeHours:
            case incomeForSixHours:
                return true;
            default:
                // Levelled bonuses can be bought until their level reaches maxLevel.
                return bonus.level < bonus.maxLevel;
        }
    }
	
	/// <summary>
	/// Levels and end dates are stored by title, adding the key the first time and overwriting it
	/// afterwards. Money bonuses store nothing here, but Player.SaveBonuses is still called.
	/// </summary>
	private void SaveBonus(Bonus bonus)
	{
		if (bonus.type == BonusType.Integer || bonus.type == BonusType.Percent)
		{
			if (!bonusesData.bonusesWithLevels.ContainsKey(bonus.title))
				bonusesData.bonusesWithLevels.Add(bonus.title, bonus.level);
			else
				bonusesData.bonusesWithLevels[bonus.title] = bonus.level;
		}
		else if (bonus.type == BonusType.BonusToEarnings)
		{
			if (!bonusesData.bonusesWithEndDate.ContainsKey(bonus.title))
				bonusesData.bonusesWithEndDate.Add(bonus.title, bonus.endDate);
			else
				bonusesData.bonusesWithEndDate[bonus.title] = bonus.endDate;
		}

		Singleton<Player>.Instance.SaveBonuses(bonusesData);
	}

	private int GetBonusesImprovement(int bonusIndex)
	{
		// Relies on the permanent partner sitting at bonusIndex + 1 in the list built in Start.
		return bonuses[bonusIndex].GetImprovement() + bonuses[bonusIndex + 1].GetImprovement();
	}
	private int GetBonusIndex(string title)
	{
		// First throws InvalidOperationException when no entry has that prefix followed by " - do
		// prestiżu".
		return bonuses.IndexOf(bonuses.First(x => x.title == title + " - do prestiżu"));
	}

	public void AddListenerToBuyButton(Button buyButton, Bonus bonus)
	{
		if (bonus.title == bonusToEarnings)
			buyButton.onClick.AddListener(() => ExtendBonusToEarnings(bonus, 4));
		else if (bonus.title == bonusToEarningsForOneHour)
			buyButton.onClick.AddListener(() => BuyBonusToEarnings(bonus, 1));
		else if (bonus.title == bonusToEarningsForFourHours)
			buyButton.onClick.AddListener(() => BuyBonusToEarnings(bonus, 4));
		else if (bonus.title == bonusToEarningsForEightHours)
			buyButton.onClick.AddListener(() => BuyBonusToEarnings(bonus, 8));
		else if (bonus.title == incomeForOneHour)
			buyButton.onClick.AddListener(() => StartCoroutine(Player.AddMoney(1f, bonus.moneyPrice)));
		else if (bonus.title == incomeForThreeHours)
			buyButton.onClick.AddListener(() => StartCoroutine(Player.AddMoney(1f, bonus.moneyPrice)));
		else if (bonus.title == incomeForSixHours)
			buyButton.onClick.AddListener(() => StartCoroutine(Player.AddMoney(1f, bonus.moneyPrice)));
		else
		{
			buyButton.onClick.AddListener(() =>
			{
				// The quick buttons are updated before the level is raised and saved.
				if (bonus.title.Contains(addedStorehouseUpgrade))
					Singleton<ProductionController>.Instance.UpdateQuickButtonsForAllStands();

				bonus.level++;
				SaveBonus(bonus);
				// The index passed here is the bonus's position in the list built in Start.
				Singleton<BonusesPanel>.Instance.AddBonusToAnimate(bonuses.IndexOf(bonus));
			});
		}

		// Added after the purchase handler, so the bonuses panel refreshes once that handler has
		// run.
		buyButton.onClick.AddListener(() => Singleton<PanelManager>.Instance.TryToRefreshInformationInPanel(Panel.Bonuses));
	}
	
    
}
