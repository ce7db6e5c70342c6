using System;

// not [Serializable]: the scene leaves Player.dailyLoginData null until a save is loaded (DailyLogin.Start)
public class DailyLoginData
{
    public DailyLoginReward[] rewards;
    /// <summary>
    /// Plain DateTime field; nothing in this type enforces UTC or local time.
    /// </summary>
    public DateTime timeWhenToShowAllTicks;
}
