/// <summary>
/// Subassembly states: to build, moving or upgrading.
/// </summary>
public enum SubassemblyState
{
    ToBuild, Moving, Upgrading
}
