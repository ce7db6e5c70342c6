/*
 * Holds one build job: car, count, duration and three prices; Start stamps the start time from
 * Player's clock and FinishTime adds the duration to it.
 */
using System;

public class Task
{
    public int carId;
    public string carName;
    public int numberOfCarsToBuild;
    /// <summary>
    /// Seconds, since FinishTime feeds it to AddSeconds; 90 finishes 1.5 minutes after Start.
    /// </summary>
    public float time = 0;
    public DateTime startedAt;
    public int priceMoney;
    public int priceFans;
    public int priceCrystals;

    public Task(int _carId, string _carName, int _numberOfCarsToBuild, float _time, int _priceMoney, int _priceFans, int _priceCrystals)
    {
        carId = _carId;
        carName = _carName;
        numberOfCarsToBuild = _numberOfCarsToBuild;
        time = _time;
        priceMoney = _priceMoney;
        priceFans = _priceFans;
        priceCrystals = _priceCrystals;
    }

    //started the timer
    public void Start()
    {
        startedAt = Player.DateTimeUtcNow();
    }

    public DateTime FinishTime()
    {
        // Before Start runs, startedAt is default, so this returns MinValue plus time.
        return startedAt.AddSeconds(time);
    }
}
