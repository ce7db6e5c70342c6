/// <summary>
/// Daily reward states: not collectable yet, collectable, or collected.
/// </summary>
public enum RewardState
{
    CantCollectYet, CanCollect, Collected
}
