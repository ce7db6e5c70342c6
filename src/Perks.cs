/// <summary>
/// Perks a worker can have; Worker reads some for characteristic limits and a retiree's halved
/// wages.
/// </summary>
public enum Perks
{
	Speed,
	SpeedAtOneShift,
	Strength,
	Accuracy,
	Loyalty,
	Outstanding,
	Retiree
}
