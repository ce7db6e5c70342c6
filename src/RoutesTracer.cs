/*
 * Builds the ordered waypoint names a vehicle follows from "init" to a numbered parking spot, and
 * from that spot out to "away". Spots flagged as underground get a fixed route, built as a new
 * list on each call. Other routes are derived from the spot number and cached per number in two
 * dictionaries, so repeated calls return the same list instance. Start creates those dictionaries,
 * so it must run before either getter is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoutesTracer : Singleton<RoutesTracer>
{
	// Routes
	Dictionary<int, List<string>> routesFromInitToParkingSpot;
	Dictionary<int, List<string>> routesFromParkingSpotToAwayWaypoint;
	// Waypoints data
	int outsideParkingStationWaypointsMaxNumber = 10;
	int insideParkingStationWaypointsMaxNumber = 8;

	private void Start()
	{
		routesFromInitToParkingSpot = new Dictionary<int, List<string>>();
		routesFromParkingSpotToAwayWaypoint = new Dictionary<int, List<string>>();
	}

	public List<string> GetRouteFromInitToParkingSpot(Waypoint departure)
	{
		// The underground branch skips the cache and never reads the spot number.
		if(departure.isUndergroundParkingSpot)
		{
			List<string> result = new List<string>();
			result.Add("init");
			result.Add("underground_turn_1");
			result.Add("underground_turn_2");
			result.Add("underground_turn_2_0");
			result.Add("underground_turn_2_1");
			result.Add("underground_turn_2_2");
			result.Add("underground_turn_3");
			result.Add("underground");
			return result;
		}

		List<string> listResult;
		int parkingSpotNumber = departure.GetParkingSpotNumber();
		routesFromInitToParkingSpot.TryGetValue(parkingSpotNumber, out listResult);
		if(listResult != null)
		{
			return listResult;
		}
		listResult = new List<string>();
		listResult.Add("init");
		if(departure.id == "underground")
		{
			listResult.Add("underground_turn_1");
		}
		listResult.Add("pass");
		listResult.Add("entrance");

		listResult.Add("waypoint00");
		// Spots numbered up to 18 (10 + 8) count as inside the station, and their route goes
		// through waypoint19 and waypoint20 first.
		bool insideParkingStation = (parkingSpotNumber <= outsideParkingStationWaypointsMaxNumber + insideParkingStationWaypointsMaxNumber);
		if(insideParkingStation)
		{
			listResult.Add("waypoint19");
			listResult.Add("waypoint20");
		}
		int firstWaypoint = 1;
		if(!insideParkingStation)
		{
			// Outside spots begin the numbered walk at waypoint11.
			firstWaypoint += outsideParkingStationWaypointsMaxNumber;
		}
		// Example: spot 5 walks waypoint01 to waypoint05, spot 14 also ends at waypoint05, and
		// spot 20 walks waypoint11 to waypoint12.
		int preParkingSpotWaypoint = GetPreParkingSpotWaypoint(parkingSpotNumber);
		for(int i = firstWaypoint; i <= preParkingSpotWaypoint; i++)
		{
			listResult.Add("waypoint" + i.ToString().PadLeft(2, '0'));
		}
		listResult.Add("parkingSpot" + parkingSpotNumber.ToString().PadLeft(2, '0'));

		// The earlier TryGetValue check keeps this Add from meeting an existing key.
		routesFromInitToParkingSpot.Add(parkingSpotNumber, listResult);

		return listResult;
	}

	public List<string> GetRouteFromParkingSpotToAwayWaypoint(Waypoint departure)
	{
		if(departure.isUndergroundParkingSpot)
		{
			List<string> result = new List<string>();
			result.Add("underground");
			result.Add("underground_turn_3");
			result.Add("underground_turn_4");
			result.Add("underground_turn_5");
			result.Add("underground_turn_5_1");
			result.Add("underground_turn_6");
			result.Add("underground_turn_7");
			result.Add("away");
			return result;
		}

		List<string> listResult;
		int parkingSpotNumber = departure.GetParkingSpotNumber();
		routesFromParkingSpotToAwayWaypoint.TryGetValue(parkingSpotNumber, out listResult);
		if(listResult != null)
		{
			return listResult;
		}
		listResult = new List<string>();
		if(departure.id == "underground")
		{
			listResult.Add("underground_turn_1");
		}
		listResult.Add("parkingSpot" + parkingSpotNumber.ToString().PadLeft(2, '0'));
		// This uses the same 18-spot split as the entry route.
		bool insideParkingStation = (parkingSpotNumber <= outsideParkingStationWaypointsMaxNumber + insideParkingStationWaypointsMaxNumber);
		int preParkingSpotWaypoint = GetPreParkingSpotWaypoint(parkingSpotNumber);
		// Example: spot 5 walks waypoint05 to waypoint10, and spot 30 walks waypoint14 to
		// waypoint18.
		int lastWaypoint = insideParkingStation ? outsideParkingStationWaypointsMaxNumber : outsideParkingStationWaypointsMaxNumber + insideParkingStationWaypointsMaxNumber;
		for(int i = preParkingSpotWaypoint; i <= lastWaypoint; i++)
		{
			listResult.Add("waypoint" + i.ToString().PadLeft(2, '0'));
		}
		if(insideParkingStation)
		{
			listResult.Add("waypoint21");
			listResult.Add("waypoint22");
		}
		listResult.Add("waypoint23");
		listResult.Add("exit");
		listResult.Add("halfway_exit");
		listResult.Add("away");

		routesFromParkingSpotToAwayWaypoint.Add(parkingSpotNumber, listResult);

		return listResult;
	}

	/// <summary>
	/// Maps a spot to the last numbered waypoint before it. Inside spots above 10 subtract 9, so 14
	/// gives 5. Outside spots subtract 8, so 20 gives 12. Spots above 26 subtract 16, so 30 gives
	/// 14.
	/// </summary>
	private int GetPreParkingSpotWaypoint(int parkingSpotNumber)
	{
		bool insideParkingStation = parkingSpotNumber <= outsideParkingStationWaypointsMaxNumber + insideParkingStationWaypointsMaxNumber;
		if(insideParkingStation)
		{
			return parkingSpotNumber - (parkingSpotNumber > outsideParkingStationWaypointsMaxNumber ? outsideParkingStationWaypointsMaxNumber - 1 : 0);
		}
		else
		{
			return parkingSpotNumber - (parkingSpotNumber > outsideParkingStationWaypointsMaxNumber + insideParkingStationWaypointsMaxNumber * 2 ? insideParkingStationWaypointsMaxNumber * 2 : insideParkingStationWaypointsMaxNumber);
		}
	}
}
