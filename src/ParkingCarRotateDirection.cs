/// <summary>
/// Directions a parking car turns to: up, right or down.
/// </summary>
public enum ParkingCarRotateDirection
{
	Up, Right, Down
}
