using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The player's own row in lists and rankings stands out: its texts take another color and grow a little
public class AppearanceOfText : Singleton<AppearanceOfText>
{
    /// <summary>
    /// Protected so other code goes through the singleton's Instance instead of creating a second
    /// copy.
    /// </summary>
    protected AppearanceOfText() {}

    public UnityEngine.Color playerTextColor = UnityEngine.Color.white;
    public float playerTextSizeMultiplier = 1.15f;

    public void Color(List<Text> texts)
    {
        foreach (Text text in texts)
            text.color = playerTextColor;
    }

    /// <summary>
    /// Each call scales the current size again, so calling it twice on the same texts grows them
    /// twice.
    /// </summary>
    public void ResizeAndColor(List<Text> texts, List<TextMeshProUGUI> textsMeshPro)
    {
        Color(texts);
        // Text.fontSize is an int, so the result is rounded: 14 * 1.15 = 16.1 becomes 16.
        foreach (Text text in texts)
            text.fontSize = Mathf.RoundToInt(text.fontSize * playerTextSizeMultiplier);

        foreach (TextMeshProUGUI text in textsMeshPro)
        {
            text.color = playerTextColor;
            text.fontSize *= playerTextSizeMultiplier;
        }
    }

    // Keeps the size auto sizing gave a text in its first frame, so a text that changes every second (a timer) doesn't jump in size
    public IEnumerator DisableAutoSize(TextMeshProUGUI text)
    {
        // Waits one frame so auto sizing has run before it is turned off.
        yield return null;
        // The text can be destroyed during that frame.
        if (text != null)
            text.enableAutoSizing = false;
    }
}
