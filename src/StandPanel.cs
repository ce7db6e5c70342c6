/// <summary>
/// A stand panel either builds the stand or upgrades it.
/// </summary>
public enum StandPanel
{
    Build, Upgrade
}
