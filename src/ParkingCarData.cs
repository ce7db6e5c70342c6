/*
 * Serializable state of one car, which ParkingCar reads through its properties and updates as the
 * car moves, plus two queries on that state.
 */
using System;

[Serializable]
public class ParkingCarData
{
	public int id;
	public int typeId;
	public string parkingSpotId;
	public ParkingCarState state;
	public float sellingTime;
	public long price;
	public int idealPoints;
	public int sortingOrder;
	public ParkingCarRotateDirection rotateDirection;
	public bool isMovingAway;

	public bool WasEnteringParking()
	{
		// Parked and WaitingToLeave cars, and any car moving away, count as not entering.
		if (state == ParkingCarState.Init || state == ParkingCarState.Ready || state == ParkingCarState.Moving)
		{
			return !isMovingAway;
		}
		return false;
	}

	public bool WasParked()
	{
		return state == ParkingCarState.Parked;
	}
}
