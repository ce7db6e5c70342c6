using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using Newtonsoft.Json;

/// <summary>
/// Tracks tiered progress where level indexes amountsRequired and rewards in parallel, so both
/// lists need an entry for each level.
/// </summary>
public class Achievement
{
	public AchievementType type;

	public string target;

	public List<long> amountsRequired;

	public List<int> rewards;

	public long amount;

	public int level;

	public bool subtractAmountOnCollectingReward;

	public bool rewardCanBeCollected;

	[JsonIgnore]
	public GameObject container;

	/// <summary>
	/// Level starts at 0, and the collectable flag stays false until an amount update refreshes it.
	/// </summary>
	public Achievement(AchievementType type, string target, List<long> amountsRequired, List<int> rewards, bool subtractAmountOnCollectingReward = true, long amount = 0)
	{
		this.type = type;
		this.target = target;
		this.amountsRequired = amountsRequired;
		this.rewards = rewards;
		this.subtractAmountOnCollectingReward = subtractAmountOnCollectingReward;
		this.amount = amount;
	}

	public void UpdateRewardCanBeCollected()
	{
		rewardCanBeCollected = RewardCanBeCollected();
	}

	private bool RewardCanBeCollected()
	{
		if (NoMoreLevels())
		{
			return false;
		}
		if (GetProgress() < 1f)
		{
			return false;
		}
		return true;
	}

	public float GetProgress()
	{
		// Requires level below amountsRequired.Count; e.g. amount 30 of 20 required gives 1.5.
		return (float)amount / amountsRequired[level];
	}

	/// <summary>
	/// When setting, the amount only rises: stored 50 and new value 30 keeps 50; once every level
	/// is done, the amount is left unchanged.
	/// </summary>
	public void AddOrSetAmount(long amount, bool add)
	{
		if (!NoMoreLevels())
		{
			if (add )
			{
				this.amount += amount;
			}
			else if (amount > this.amount)
			{
				this.amount = amount;
			}
		}
		UpdateRewardCanBeCollected();
	}

	public bool NoMoreLevels()
	{
		return level >= amountsRequired.Count;
	}

	public string GetDescriptionOfProgress()
	{
		return DisplayedAmount.GetDisplayedAmount(amount) + "/" + DisplayedAmount.GetDisplayedAmount(amountsRequired[level]);
	}

	public int GetReward()
	{
		return rewards[level];
	}

	public string GetTarget()
	{
		string text = target;
		// Every "x" in the key becomes the "/1/" placeholder before translation, then the
		// placeholder is filled with the current level's required amount.
		text = text.Replace("x", "/1/");
		text = LocalizationManager.GetTextTranslation(text);
		text = text.Replace("/1/", DisplayedAmount.GetDisplayedAmount(amountsRequired[level]));
		// Polish uses the singular wording when exactly one is required.
		if (amountsRequired[level] == 1 && Singleton<Settings>.Instance.IsSelectedLanguagePolish())
		{
			text = text.Replace(" razy.", " raz.");
		}
		if (!text.EndsWith("."))
		{
			text += ".";
		}
		return text;
	}

	public void CollectReward()
	{
		if (type == AchievementType.Days)
		{
			// Days achievements move the stored start date forward by the required number of days.
			Singleton<Player>.Instance.startOrCollectedOfDaysAchievementDateTime = Singleton<Player>.Instance.startOrCollectedOfDaysAchievementDateTime.AddDays(amountsRequired[level]);
			Singleton<Player>.Instance.SaveStartOrCollectedOfDaysAchievementDateTime();
		}
		if (subtractAmountOnCollectingReward)
		{
			// The surplus carries over: amount 25 with 20 required leaves 5 toward the next level.
			amount -= amountsRequired[level];
		}
		Singleton<PaymentAnimation>.Instance.DoNotShowNextAnimation();
		Player.AddCrystals(GetReward());
		Singleton<TopBarPaymentAnimation>.Instance.Show(Singleton<PaymentAnimation>.Instance.position, AnimationSprite.Crystals);
		// Raised only after GetReward, which reads the current level.
		level++;
		UpdateRewardCanBeCollected();
		// Each collection counts as progress toward Achievement-type achievements.
		Singleton<Achievements>.Instance.AddAmountToAchievement(1L, AchievementType.Achievement);
	}
}

public class AchievementsData
{
	public List<Achievement> achievements;
}
