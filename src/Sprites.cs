/*
 * TextMeshPro rich-text sprite tags for currencies and shift icons, held statically so any label
 * can embed them by string concatenation.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sprites
{
    public static string moneySprite = "<sprite name=\"Money\">";
    public static string fansSprite = "<sprite name=\"Fans\">";
    public static string crystalsSprite = "<sprite name=\"Currency\">";
    public static string advertisementSprite = "<sprite name=\"Advertisement\">";

    /// <summary>
    /// Three shift icons at indices 0, 1 and 2; any other index throws.
    /// </summary>
    public static List<string> shiftSprites = new List<string>()
    {
        "<sprite name=\"Sun\">",
        "<sprite name=\"SunWithCloud\">",
        "<sprite name=\"Moon\">",
    };
}
