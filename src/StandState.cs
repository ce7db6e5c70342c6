/// <summary>
/// Nine stand states, from None through building to broken.
/// </summary>
public enum StandState
{
	None, Hidden, Available, Building, Upgrading, NoMaterials, Ready, Production, Broken
}
