/// <summary>
/// Three directions: left, right and bottom.
/// </summary>
public enum Direction
{
    Left, Right, Bottom
}
