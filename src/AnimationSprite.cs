/// <summary>
/// Which resource an animation's sprite shows: money, crystals or fans.
/// </summary>
public enum AnimationSprite
{
    Money, Crystals, Fans
}
