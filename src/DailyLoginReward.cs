/*
 * One daily login reward: when it can be collected, its state, and its money, crystal and fan
 * prizes. CanCollect and CanCollectLater split an uncollected reward by whether the current UTC
 * time has reached its collect time. Collect pays each prize above zero, marks the reward
 * collected and adds one HOURLY_GIFT achievement step. The frame and tick objects are left out of
 * JSON.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class DailyLoginReward
{
    public DateTime nearestTimeWhenPlayerCanCollectReward;
    public RewardState state;
    public int moneyPrizeMultiplier;
    public int crystalsPrize;
    public int fansPrize;

    [JsonIgnore]
    public GameObject frame;

    [JsonIgnore]
    public GameObject tick;

    public bool CanCollect()
    {
        return state != RewardState.Collected && Player.DateTimeUtcNow() >= nearestTimeWhenPlayerCanCollectReward;
    }

    public bool CanCollectLater()
    {
        return state != RewardState.Collected && Player.DateTimeUtcNow() < nearestTimeWhenPlayerCanCollectReward;
    }

    public bool IsRewardMoney()
    {
        return moneyPrizeMultiplier > 0;
    }

    // The money prize: the income of as many hours as the multiplier says.
    public long Money()
    {
        return Singleton<Bonuses>.Instance.GetIncome(moneyPrizeMultiplier);
    }

    public void Collect()
    {
        if (IsRewardMoney())
            Player.AddMoney(Money());
        if (crystalsPrize > 0)
            Player.AddCrystals(crystalsPrize);
        if (fansPrize > 0)
            Player.AddFans(fansPrize);

        SetState(RewardState.Collected);
        Singleton<Achievements>.Instance.AddAmountToAchievement(1, AchievementType.HOURLY_GIFT);
    }

    public void SetState(RewardState state)
    {
        this.state = state;
        UpdateAppearance();
    }

    public void UpdateAppearance()
    {
        if (frame != null)
            frame.SetActive(state == RewardState.CanCollect);
        if (tick != null)
            tick.SetActive(state == RewardState.Collected || Singleton<DailyLogin>.Instance.AllRewardsWereCollected());
    }
}
