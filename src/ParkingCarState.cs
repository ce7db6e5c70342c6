/// <summary>
/// States of a parking car, from Init to Away.
/// </summary>
public enum ParkingCarState
{
	Init, Ready, Moving, Parked, WaitingToLeave, Away
}
