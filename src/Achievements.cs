/*
 * Holds the player's achievement records, loaded from Player.Instance when the component starts
 * and written back through Player.Instance after every change. On a first start with no stored
 * list, it builds the default set from GetAchievementsData and saves it at once. Otherwise it
 * refreshes each record's rewardCanBeCollected flag and starts the panel's menu pulse if any
 * reward is waiting. Progress updates go through AddOrSetAmountForAchievement, which records the
 * previous amount, level and reward flag, applies the change, passes old and new state to
 * AchievementsPanel, then saves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Achievements : Singleton<Achievements>
{
    /// <summary>
    /// Hidden from the Inspector because Start fills it from Player.Instance, or replaces it with
    /// the default set; members called before Start would see it not yet loaded.
    /// </summary>
    [HideInInspector]
    public AchievementsData data;

	/// <summary>
	/// Totals the amount of every record; an empty list gives 0, and LINQ's long Sum throws
	/// OverflowException rather than wrapping if the total passes long range.
	/// </summary>
	private long GetSumOfAmounts()
	{
		return data.achievements.Sum(a => a.amount);
	}

	/// <summary>
	/// Finds the single record of the given type and updates it; the add flag is passed straight to
	/// the record, so the two public wrappers below differ only in that flag.
	/// </summary>
	public void AddOrSetAmountForAchievement(long amount, AchievementType type, bool add)
	{
		// Only the first record of a type is found, so the default set keeps one entry per type; a
		// type with no entry yields FirstOrDefault's default value.
		Achievement achievement = data.achievements.FirstOrDefault(a => a.type == type);
		// The previous amount, level and reward flag must be read before AddOrSetAmount changes
		// the record, since the panel needs both the old values and the updated record.
		long previousAmount = achievement.amount; long previousLevel = achievement.level; bool rewardCouldBeCollected = achievement.rewardCanBeCollected;
		achievement.AddOrSetAmount(amount, add);
		AchievementsPanel.Instance.OnAddOrSetAmountForAchievement(previousAmount, previousLevel, achievement, rewardCouldBeCollected);
		// Every update, including single increments, writes the whole set through Player.Instance.
		Save();
	}

	public void SetAmountForAchievement(long amount, AchievementType type)
	{
		AddOrSetAmountForAchievement(amount, type, false);
	}

	public void AddAmountToAchievement(long amount, AchievementType type)
	{
		AddOrSetAmountForAchievement(amount, type, true);
	}

	/// <summary>
	/// Static, so it builds a fresh default set on each call without touching data or saving. It
	/// holds 25 entries, each with a type, a text, a list of long values and a list of int values
	/// of equal length in every entry, a bool and a starting long. Only Storehouse, Stand and
	/// Parking pass false and 1L; all others pass true and 0L.
	/// </summary>
	public static AchievementsData GetAchievementsData()
	{
		AchievementsData result = new AchievementsData
		{
			achievements = new List<Achievement>
			{
				new Achievement(AchievementType.Tap, "Tapnij x razy", new List<long>
				{
					200L,
					1000L,
					5000L,
					25000L,
					75000L,
					200000L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.Money, "Zbierz x pieniędzy", new List<long>
				{
					100000L,
					3000000L,
					30000000L,
					300000000L,
					10000000000L,
					100000000000L,
					1000000000000L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.Fans, "Zbierz x fanów", new List<long>
				{
					200L,
					3000L,
					20000L,
					250000L,
					1500000L,
					10000000L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.Crystals, "Zbierz x kryształów", new List<long>
				{
					100L,
					500L,
					2500L,
					10000L,
					50000L,
					250000L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.Achievement, "Zdobądź x osiągnięć", new List<long>
				{
					5L,
					25L,
					45L,
					70L,
					100L,
					150L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.Prestige, "Zrób prestiż x razy", new List<long>
				{
					1L,
					1L,
					1L,
					1L,
					1L,
					1L,
					1L,
					1L,
					1L,
					1L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.HOURLY_GIFT, "Odbierz nagrodę dzienną x razy", new List<long>
				{
					1L,
					3L,
					5L,
					7L,
					10L,
					14L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.Task, "Wykonaj x zadań", new List<long>
				{
					1L,
					5L,
					15L,
					35L,
					50L,
					100L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.SellCar, "Sprzedaj x samochodów", new List<long>
				{
					10L,
					200L,
					1000L,
					10000L,
					50000L,
					200000L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.PowerUp, "Kliknij x power upów", new List<long>
				{
					5L,
					50L,
					250L,
					500L,
					1000L,
					5000L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.JoinCompany, "Dołącz do spółki", new List<long>
				{
					1L
				}, new List<int>
				{
					5
				}, true, 0L),
				new Achievement(AchievementType.SEND_MESSAGE_IN_CHAT, "Napisz coś na czacie", new List<long>
				{
					1L
				}, new List<int>
				{
					1
				}, true, 0L),
				new Achievement(AchievementType.UPGRADE_WORKER_TO_EXCELLENT, "Wymaksuj pracownika wybitnego", new List<long>
				{
					1L
				}, new List<int>
				{
					15
				}, true, 0L),
				new Achievement(AchievementType.IdealCar, "Wyprodukuj idealny samochód", new List<long>
				{
					1L
				}, new List<int>
				{
					10
				}, true, 0L),
				new Achievement(AchievementType.FIRE_WORKER, "Zwolnij pracownika", new List<long>
				{
					1L
				}, new List<int>
				{
					1
				}, true, 0L),
				new Achievement(AchievementType.HAVE_WORKERS, "Posiadaj x pracowników", new List<long>
				{
					15L
				}, new List<int>
				{
					5
				}, true, 0L),
				new Achievement(AchievementType.ProductionLine, "Wybuduj całą linię produkcyjną", new List<long>
				{
					5L
				}, new List<int>
				{
					5
				}, true, 0L),
				new Achievement(AchievementType.BuildCar, "Zbuduj x samochodów", new List<long>
				{
					20L,
					400L,
					2000L,
					20000L,
					100000L,
					400000L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.Storehouse, "Posiadaj magazyn na x poziomie", new List<long>
				{
					5L,
					10L,
					20L,
					30L,
					40L,
					49L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, false, 1L),
				new Achievement(AchievementType.Stand, "Posiadaj stanowisko na x poziomie", new List<long>
				{
					2L,
					6L,
					10L,
					15L,
					20L,
					24L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, false, 1L),
				new Achievement(AchievementType.Parking, "Posiadaj parking na x poziomie", new List<long>
				{
					5L,
					10L,
					20L,
					30L,
					40L,
					49L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, false, 1L),
				new Achievement(AchievementType.CompanyTask, "Weź udział w x zadaniach spółki", new List<long>
				{
					3L,
					10L,
					30L,
					100L,
					250L,
					1000L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.TRANING_COMPLETED, "Przeszkól pracownika x razy", new List<long>
				{
					5L,
					15L,
					20L,
					25L,
					35L,
					40L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.Days, "Graj x dni (czasu w grze)", new List<long>
				{
					2L,
					10L,
					25L,
					65L,
					120L,
					365L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L),
				new Achievement(AchievementType.SPENT_ON_SALARY, "Wydaj na pensję x pieniędzy", new List<long>
				{
					5000L,
					50000L,
					150000L,
					300000L,
					500000L,
					1000000L
				}, new List<int>
				{
					5,
					5,
					5,
					5,
					5,
					5
				}, true, 0L)
			}
		};
		// The caller decides whether to store this set; Start assigns it to data and saves it.
		return result;
	}

	private void Start()
	{
		// The rest of Start reads the list held by Player.Instance, so the player's data must be
		// loaded before this component starts.
		data = Player.Instance.achievementsData;
		// A null list means nothing was stored, so the defaults replace data and are saved at
		// once. The early return skips the refresh and pulse below for these new records.
		if (data.achievements == null)
		{
			data = GetAchievementsData();
			Save();
			return;
		}
		// Recomputes each loaded record's flag from its own state before the Any check below reads
		// those flags.
		for (int i = 0; i < data.achievements.Count; i++)
		{
			data.achievements[i].UpdateRewardCanBeCollected();
		}
		// Only starts the pulse; with no collectable reward, nothing here stops or changes it.
		if (data.achievements.Any(a => a.rewardCanBeCollected))
		{
			AchievementsPanel.Instance.StartOrStopMenuPulseAnimation(true);
		}
	}

	/// <summary>
	/// Hands the current set to Player.Instance, which handles the storage.
	/// </summary>
	public void Save()
	{
		Player.Instance.SaveAchievements(data);
	}
}
