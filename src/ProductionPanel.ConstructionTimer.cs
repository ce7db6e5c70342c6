/*
 * Coroutine that counts down to a construction end time, refreshing a progress bar and
 * remaining-time label until the time passes or the label is gone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ProductionPanel : Singleton<ProductionPanel>
{
    private delegate void AddLevelDelegate();

    public IEnumerator TimerOfConstruction(DateTime endTime, Text text, float fullDurationInSeconds, 
        Slider timerBar)
    {
        TimeSpan timeLeft;
        float timerNumber;
        // Stopping on a null label ends the loop once the label no longer exists.
        while (Player.DateTimeUtcNow() < endTime && text != null)
        {
            timeLeft = endTime - Player.DateTimeUtcNow();
            // With 30 seconds left of 120, the fraction is 0.25 and the bar fills to 0.75.
            timerNumber = (float)timeLeft.TotalSeconds / fullDurationInSeconds;
            timerBar.value = 1 - timerNumber;
            text.text = DisplayedLeftTime.WithoutSquareBracketsAndWithoutZeros((float)timeLeft.TotalSeconds);
            yield return new WaitForSeconds(animationSpeed);
        }
    }
}
