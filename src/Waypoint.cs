using System;
using UnityEngine;

// A point of the parking's roads (ParkingDriver, RoutesTracer): "init", "entrance", "waypoint07", "parkingSpot03", "underground", "away"...
public class Waypoint : MonoBehaviour
{
    const string parkingSpotIdStart = "parkingSpot";
    const string awayWaypointId = "away";

    public string id;
    public bool isParkingSpot;
    public bool isUndergroundParkingSpot;
    public int sortingIndex;

    [HideInInspector] public DateTime lastDateTimeCarWasHere;

    private void Awake()
    {
        // A waypoint without an id set takes its GameObject's name.
        if (string.IsNullOrEmpty(id))
            id = gameObject.name;
    }

    public bool IsAwayWaypoint()
    {
        return id == awayWaypointId;
    }

    public int GetParkingSpotNumber()
    {
        // Underground spots always give the shared number, whatever their id is.
        if (isUndergroundParkingSpot)
            return Parking.undergroundParkingSpotNumber;

        int number;
        // "parkingSpot03" gives 3. An id without the prefix, or with a non-numeric tail, gives -1.
        return id.StartsWith(parkingSpotIdStart) && int.TryParse(id.Substring(parkingSpotIdStart.Length), out number) ? number : -1;
    }

    // A car that just left this waypoint still takes it for a moment
    public bool CanCarArriveHere()
    {
        // A waypoint that has never had a car has a default timestamp, so it is free at once.
        return (DateTime.UtcNow - lastDateTimeCarWasHere).TotalSeconds >= ParkingDriver.waitingTimeWhenNextCarCanArrive;
    }
}
