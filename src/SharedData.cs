/*
 * Shared colors, fade timing and scene-name constants, all static so code can read them without an
 * instance.
 */
using UnityEngine;

public sealed class SharedData : MonoBehaviour
{
    /// <summary>
    /// These colors are static fields rather than const because Color is a struct, so an assignment
    /// anywhere changes them for every reader.
    /// </summary>
    public static Color NAVY_BLUE = new Color( 0.274f, 0.301f, 0.364f );


    public static Color ORANGE    = new Color( 0.894f, 0.529f, 0f );

    public static Color FADE_COLOR = Color.black;

    public const float FADE_DURATION = 2f;
    public const float FADE_DELAY    = 0.25f;

    public const string SCENENAME_GAME     = "Game";
    public const string SCENENAME_REGISTER = "Register";
}
