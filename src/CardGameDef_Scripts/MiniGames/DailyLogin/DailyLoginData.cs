using System;

[Serializable]
public class DailyLoginData
{
    public DailyLoginReward[] rewards;
    public DateTime timeWhenToShowAllTicks;
}
