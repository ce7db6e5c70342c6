/*
 * Holds the mutable state of one stand: its level, production tap counts, and elapsed versus total
 * times for building and upgrading, each guarded by its own flag.
 */
using UnityEngine;

public class StandData
{
    public StandState state;
    public int accuracy = 0;
    public int productionTapsNeeded = 0;
    public int level = 0;
    public int productionTaps = 0;
    public float buildingTimePassed = 0;
    public bool buildingInProgress = false;
    public bool upgradingInProgress = false;
    public float finalBuildingTimeInSeconds = 0;
    public float upgradingTimePassed = 0;
    public float upgradingTimeInSeconds = 0;
    public int unitsProduced;
    /// <summary>
    /// The field initializer runs at construction, so each new instance takes whatever
    /// Stand.startDurabilityMin holds at that moment.
    /// </summary>
    public int durablityMin = Stand.startDurabilityMin;
}
