using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System.Linq;

/// <summary>
/// Moves parking cars one waypoint at a time along routes from RoutesTracer. A step is held back
/// while another car occupies the waypoint.
/// </summary>
public class ParkingDriver : Singleton<ParkingDriver>
{
    public Waypoint awayWaypoint;
    public Waypoint undergroundParkingSpot;
    public List<Waypoint> parkingSpots;
    public List<Waypoint> waypoints;

    // How long (in seconds) waiting cars keep being retried
    const float MOVE_WAITING_CARS_SPAN = 60f;

    private DateTime canMoveWaitingCarsTime;

    private bool canMoveWaitingCars = false;

    /// <summary>
    /// Every successful move rescans all cars through MoveWaitingCars. The recursion ends because a
    /// car that has moved is in the Moving state and fails IsReadyToMove.
    /// </summary>
    public void MoveParkingCar(ParkingCar car, bool moveWaiting = true)
    {
        if (!car.IsReadyToMove())
        {
            // car is not ready to move yet
            return;
        }
        
        var sourceParkingSpot = car.sourceWaypoint;

        // Cars that are not moving away follow the route to their spot; the others follow the
        // route from their spot to the away waypoint.
        Waypoint nextWaypoint = GetNextWaypointToParkingSpot(car.parkingSpot, sourceParkingSpot, !car.isMovingAway);

        if (!CarCanMoveToWaypoint(car, nextWaypoint))
        {
            return;
        }

        car.SetNextWaypoint(nextWaypoint);
        car.Move();

        // Other waiting cars can now be free and move
        if (moveWaiting)
        {
            MoveWaitingCars();
        }
    }

    private bool CarCanMoveToWaypoint(ParkingCar car, Waypoint wp)
    {
        // These two are never treated as occupied, so any number of cars can head there at once.
        if ((wp.IsAwayWaypoint() || wp.GetParkingSpotNumber() == Parking.undergroundParkingSpotNumber))
        {
            // current car in away waypoint or default waypoint is free
            // can move
            return true;
        }

        if (!wp.CanCarArriveHere())
        {
            this.TryToMoveWaitingCarsInNearFuture();
            return false;
        }

        // Cars are matched by id, not by reference.
        foreach (ParkingCar parkingCar in Parking.Instance.parkingCars)
        {
            // should not check the same car
            if (parkingCar.id == car.id)
            {
                continue;
            }
            bool isCarIsMoving = parkingCar.state == ParkingCarState.Moving;
            // A car occupies its source waypoint only while it is stopped. A moving car occupies
            // its target waypoint instead.
            bool canNotMove = wp == parkingCar.sourceWaypoint && !isCarIsMoving;
            // if car is moving, we check the target waypoint
            if (canNotMove || parkingCar.targetWaypoint == wp)
            {
                // someone is at this waypoint, busy busy
                return false;
            }
        }

        // road is free, new waypoint is available, let's rock
        return true;
    }

    private void TryToMoveWaitingCarsInNearFuture()
    {
        // Every call pushes the deadline to 60 s from now. The flag keeps a single retry coroutine
        // running.
        canMoveWaitingCarsTime = DateTime.UtcNow.AddSeconds(MOVE_WAITING_CARS_SPAN);

        if (!canMoveWaitingCars)
        {
            StartCoroutine(TryToMoveWaitingCars());
        }
    }

    // How long should we wait for the cars to move
    public const double waitingTimeWhenNextCarCanArrive = 0.1;

    // This could trigger an infinite loop if we would wait all the time for the cars (busyness)
    // so after time t, just give up :)
    IEnumerator TryToMoveWaitingCars()
    {
        canMoveWaitingCars = true;
        while (DateTime.UtcNow < canMoveWaitingCarsTime)
        {
            MoveWaitingCars();
            yield return new WaitForSeconds((float)waitingTimeWhenNextCarCanArrive);
        }
        canMoveWaitingCars = false;
    }

    void MoveWaitingCars()
    {
        // Cars are ordered by priority first, then by parking spot number, highest first. For cars
        // in the Away state the number is negated, so lower spots go first. Example: spots 3 and 7
        // give 7 then 3, but in the Away state 3 then 7.
        var cars = Parking.Instance.parkingCars
            .OrderByDescending(car => car.MovingPriority())
            .ThenByDescending(car => car.GetParkingSpotNumber() * (car.state == ParkingCarState.Away ? -1 : 1))
            ;

        foreach (var car in cars) {
            MoveParkingCar(car);
        }
    }

    private Waypoint GetNextWaypointToParkingSpot(Waypoint parkingSpot, Waypoint currentWp, bool isMovingToParkingSpot)
    {
        List<string> path = new List<string>();

        if (isMovingToParkingSpot)
        {
            path = RoutesTracer.Instance.GetRouteFromInitToParkingSpot(parkingSpot);
        }
        else
        {
            path = RoutesTracer.Instance.GetRouteFromParkingSpotToAwayWaypoint(parkingSpot);
        }

        Waypoint nextWaypoint = GetNextWaypoint(path, currentWp);
        return nextWaypoint;
    }

    private Waypoint GetNextWaypoint(List<string> path, Waypoint currentWp)
    {
        // A null or unlisted current waypoint gives -1, so the car starts at the first entry.
        // currentWp must not be the last entry, or the next index is past the end.
        int waypointIndex = path.FindIndex(wp => wp == currentWp?.id);

        int nextWaypointIndex = waypointIndex + 1;

        return GetWaypointByID(path[nextWaypointIndex]);
    }

    internal Waypoint GetParkingSpotByNumber(int number)
    {
        if (number == Parking.undergroundParkingSpotNumber)
        {
            return undergroundParkingSpot;
        }

        // Example: 7 → "parkingSpot07", 12 → "parkingSpot12". Returns null when no active spot has
        // that id.
        string id = "parkingSpot" + number.ToString().PadLeft(2, '0');
        Waypoint result = GetWaypointInList(parkingSpots, id);
        return result;
    }

    private Waypoint GetWaypointInList(List<Waypoint> list, string id)
    {
        foreach (Waypoint wp in list)
        {
            // Inactive waypoints are never returned.
            if (wp.gameObject.activeInHierarchy && wp.id == id)
            {
                return wp;
            }
        }
        return null;
    }

    private Waypoint GetWaypointByID(string id){
        if (id == "away") {
            return awayWaypoint;
        }

        // waypoints is searched before parkingSpots, so an id found in both resolves to the
        // waypoints entry.
        Waypoint result = GetWaypointInList(waypoints, id);
        if (result != null) {
            return result;
        }

        result = GetWaypointInList(parkingSpots, id);
        return result;
    }
}
