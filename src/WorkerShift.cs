/// <summary>
/// One of three shifts, valued Morning 0, Afternoon 1, Night 2.
/// </summary>
public enum WorkerShift
{
	Morning,
	Afternoon,
	Night
}
