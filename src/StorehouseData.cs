/*
 * Plain data holder with public fields for level, capacity (default 10), upgrade timing and an
 * initially empty int-to-int dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorehouseData
{

    public int level;
    public float upgradingTimeInSeconds;
    public bool upgradingInProgress;
    public int capacity = 10;
    public float upgradingTimePassed;
    public Dictionary<int, int> rawMaterials = new Dictionary<int, int>();


}
