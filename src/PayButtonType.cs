/// <summary>
/// Whether a pay button charges money or crystals.
/// </summary>
public enum PayButtonType
{
    Money, Crystals
}
