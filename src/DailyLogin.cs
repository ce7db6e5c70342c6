/*
 * Keeps a six-slot daily login reward table, stored on the player's save data, in step with the
 * clock. Start reuses the saved table or builds one, and rebuilds it when the last slot's time is
 * two or more days old. It then hands the seconds until the next reward to the panel.
 * CollectReward collects one slot, starts a new cycle after the final slot and calls
 * UpdateDataInRewardsTable, which marks due slots, restarts a missed cycle and saves. A rebuild
 * replaces playerDailyLoginData, so rewards then reads the new table.
 */
using System.Linq;
using UnityEngine;

public class DailyLogin : Singleton<DailyLogin>
{
    [HideInInspector]
    public System.DateTime nearestTimeWhenPlayerCanCollectReward;

    [HideInInspector]
    public DailyLoginReward[] rewards => playerDailyLoginData.rewards;

    private DailyLoginData playerDailyLoginData;

    private double daysBetweenRewards;

    private int numberOfRewards = 6;

    public bool FinalRewardWasCollected()
    {
        // Reads index 5, so the table must hold numberOfRewards entries.
        return rewards[rewards.Length - 1].state == RewardState.Collected;
    }

    public bool AllRewardsWereCollected()
    {
        // A fresh table gets the default DateTime here, so this stays false until a finished cycle
        // sets a future time.
        return playerDailyLoginData.timeWhenToShowAllTicks > System.DateTime.UtcNow;
    }

    public bool CanRewardBeCollected()
    {
        return rewards.Any(r => r.state == RewardState.CanCollect);
    }

    private void Start()
    {
        if (Singleton<Player>.Instance.dailyLoginData == null)
        {
            AddNewDataToRewardsTable(startInPast: false);
        }

        else
        {
            playerDailyLoginData = Singleton<Player>.Instance.dailyLoginData;

            // Example: if the last slot fell due two or more days ago, the saved cycle is dropped
            // and a new one starts one interval in the past.
            if ((Player.DateTimeUtcNow() - playerDailyLoginData.rewards.Last().nearestTimeWhenPlayerCanCollectReward).TotalDays >= 2 )
            {
                AddNewDataToRewardsTable(startInPast: true);
            }
        }

        UpdateNearestTimeAfterPlayerCanAcceptReward();
    }

    public void CollectReward()
    {
        foreach (DailyLoginReward reward in rewards)
        {
            if (reward.state == RewardState.CanCollect)
            {
                reward.Collect();
                // Only the first collectable slot is taken on each call.
                break;
            }
        }

        if (FinalRewardWasCollected())
        {
            // The new cycle keeps the completed state showing until one day after the old final
            // slot's time.
            AddNewDataToRewardsTable(startInPast: false, showAllTicksUntil: rewards.Last().nearestTimeWhenPlayerCanCollectReward.AddDays(1));
        }

        UpdateDataInRewardsTable();

        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.DailyLogin);

    }

    public void UpdateDataInRewardsTable()
    {
        for (int i = 0; i < numberOfRewards; ++i)
        {
            // Only promotes slots; a slot already collectable keeps its state.
            if ( rewards[i].CanCollect() )
            {
                rewards[i].SetState(RewardState.CanCollect);
            }
        }

        // More than one pending slot means an earlier one was missed, so the cycle restarts and
        // slot 0 is offered at once.
        if ( RewardWasNotCollectedInTime() )
        {
            AddNewDataToRewardsTable(startInPast: true);
            rewards[0].SetState(RewardState.CanCollect);
        }

        Singleton<Player>.Instance.SaveDailyLogin(playerDailyLoginData);

    }

    public void AddNewDataToRewardsTable(bool startInPast, System.DateTime showAllTicksUntil = new System.DateTime())
    {
        daysBetweenRewards = 1;

        if (Singleton<Testing>.Instance != null && Singleton<Testing>.Instance.dailyLoginShorterTime)
        {
            daysBetweenRewards = 0.00025; // 21,6 seconds
        }

        playerDailyLoginData = new DailyLoginData
        {
            rewards = new DailyLoginReward[numberOfRewards],
            timeWhenToShowAllTicks = showAllTicksUntil
        };

        for (int i = 0; i < numberOfRewards; ++i)
        {
            rewards[i] = new DailyLoginReward();

            if (i == 0)
            {
                rewards[i].nearestTimeWhenPlayerCanCollectReward = PeriodOfTime.GetEveningDateTime();

                if (startInPast)
                {
                    // Moves slot 0 one interval earlier, one day in normal play.
                    rewards[i].nearestTimeWhenPlayerCanCollectReward = rewards[i].nearestTimeWhenPlayerCanCollectReward.AddDays(-daysBetweenRewards);
                }
            }

            else
            {
                // With a one-day interval, slots fall on the same evening time over six days in a
                // row.
                rewards[i].nearestTimeWhenPlayerCanCollectReward = rewards[i - 1].nearestTimeWhenPlayerCanCollectReward.AddDays(daysBetweenRewards);
            }
        }

        SetPrices(rewards);

        Singleton<Player>.Instance.SaveDailyLogin(playerDailyLoginData);
    }

    /// <summary>
    /// Writes indices 0 to 5, so the array needs at least six entries; each slot gets a single
    /// prize field.
    /// </summary>
    public static void SetPrices(DailyLoginReward[] _rewards)
    {
        _rewards[0].moneyPrizeMultiplier = 1;
        _rewards[1].crystalsPrize = 25;
        _rewards[2].fansPrize    = 250;
        _rewards[3].moneyPrizeMultiplier = 2;
        _rewards[4].moneyPrizeMultiplier = 4;
        _rewards[5].crystalsPrize = 100;
    }

    public void UpdateNearestTimeAfterPlayerCanAcceptReward()
    {
        DailyLoginReward dailyLoginRewardWithLowestTime = rewards[0];

        // Picks the first slot still waiting; if none wait, the first collectable one; otherwise
        // slot 0.
        if (!rewards.Any(p => p.CanCollectLater()))
        {
            if (rewards.Any(p => p.state == RewardState.CanCollect))
            {
                dailyLoginRewardWithLowestTime = rewards.First(p => p.state == RewardState.CanCollect);
            }
        }

        else
        {
            dailyLoginRewardWithLowestTime = rewards.First(p => p.CanCollectLater());
        }

        nearestTimeWhenPlayerCanCollectReward =
            dailyLoginRewardWithLowestTime.nearestTimeWhenPlayerCanCollectReward;

        // A time already past is moved one day forward before the countdown is taken.
        if (nearestTimeWhenPlayerCanCollectReward < Player.DateTimeUtcNow())
        {
            nearestTimeWhenPlayerCanCollectReward =
                nearestTimeWhenPlayerCanCollectReward.AddDays(1);
        }

        // The panel refresh coroutine receives the remaining time in seconds.
        StartCoroutine(Singleton<DailyLoginPanel>.Instance.Refresh( (float)(nearestTimeWhenPlayerCanCollectReward -
                                        Player.DateTimeUtcNow()).TotalSeconds));
    }

    bool RewardWasNotCollectedInTime()
    {
        return rewards.Count(r => r.state == RewardState.CanCollect) > 1;
    }

}
