/*
 * Coroutine that refreshes a countdown label and progress bar from the player's UTC clock until a
 * set end time passes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public partial class ProductionPanel : Singleton<ProductionPanel> {
  private IEnumerator UpdateTimer(DateTime endTime, Text timerText, Slider progressBar, float secondsPerStep) {
    TimeSpan timeLeft;
    float stepsLeft;

    // A null or destroyed label ends the loop early.
    while (Player.DateTimeUtcNow() < endTime && timerText != null) {
      timeLeft = endTime - Player.DateTimeUtcNow();
      stepsLeft = (float)timeLeft.TotalSeconds / secondsPerStep;
      // With 4 seconds left and 10 seconds per step, this gives 0.6.
      progressBar.value = 1f - stepsLeft;
      timerText.text = DisplayedLeftTime.WithoutSquareBracketsAndWithoutZeros((float)timeLeft.TotalSeconds);

      yield return new WaitForSeconds(animationSpeed);
    }
  }
}
