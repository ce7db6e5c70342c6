/*
 * Counts signs that the device clock was changed and reports the count to the server once it
 * reaches three. Each start or resume appends the current UTC time to the player's stored list. A
 * detection is added when the newest time is earlier than the previous one, or when local UTC
 * differs from server time by more than 70 minutes. Start must load the shared data before
 * OnApplicationPause acts, and a failed upload sets a flag so Start retries it.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class DetectionOfCheating : MonoBehaviour
{
    DetectionOfCheatingData detectionOfCheatingData;
    const int minimalDifferenceInMinutes = 70;

    const int numberOfDetectionsToConsiderItCheating = 3;

    /// <summary>
    /// Trims the list to the two newest entries, so each call compares only the latest start with
    /// the one before it; [10:00, 09:30] adds one detection.
    /// </summary>
    private void TryToCheckAreDatesInCorrectOrder()
    {
        if (WasCheatingDetectedSeveralTimes() == false)
        {
            while (detectionOfCheatingData.datesWhenGameStartedOrResumed.Count > 2)
            {
                detectionOfCheatingData.datesWhenGameStartedOrResumed.RemoveAt(0);
            }

            if (detectionOfCheatingData.datesWhenGameStartedOrResumed.Count == 2)
            {
                detectionOfCheatingData.cheatingWasDetected += detectionOfCheatingData.datesWhenGameStartedOrResumed[1] < detectionOfCheatingData.datesWhenGameStartedOrResumed[0] ? 1 : 0;

                if (WasCheatingDetectedSeveralTimes())
                {
                    SaveDetectionOfCheatingOnline();
                }
            }

            Singleton<Player>.Instance.SaveDetectionOfCheating(detectionOfCheatingData);
        }
    }

    /// <summary>
    /// Picked when a DateTime is passed: a 90-minute gap exceeds 70 and adds one, exactly 70 does
    /// not. It saves locally only once the threshold is reached.
    /// </summary>
    private void TryToCheckServerTime(DateTime serverTime)
    {
        detectionOfCheatingData.cheatingWasDetected += Math.Abs((DateTime.UtcNow - serverTime).TotalMinutes) > minimalDifferenceInMinutes ? 1 : 0;
        if (WasCheatingDetectedSeveralTimes())
        {
            SaveDetectionOfCheatingOnline();
            Singleton<Player>.Instance.SaveDetectionOfCheating(detectionOfCheatingData);
        }
    }

    private bool WasCheatingDetectedSeveralTimes()
    {
        return detectionOfCheatingData.cheatingWasDetected >= numberOfDetectionsToConsiderItCheating;
    }

    void Start()
    {
        detectionOfCheatingData = Singleton<Player>.Instance.detectionOfCheatingData;

        detectionOfCheatingData.datesWhenGameStartedOrResumed.Add(System.DateTime.UtcNow);
        Singleton<Player>.Instance.SaveDetectionOfCheating(detectionOfCheatingData);

        TryToCheckAreDatesInCorrectOrder();
        // The bool argument selects the overload that may reuse the time ApiManager already holds.
        TryToCheckServerTime(true);
        
        if (detectionOfCheatingData.detectionOfCheatingWasNotSavedOnline)
        {
            SaveDetectionOfCheatingOnline();
        }
    }

    private void TryToCheckServerTime(bool isCalledFirstTime = false)
    {
        if (WasCheatingDetectedSeveralTimes() == false)
        {
            if (isCalledFirstTime && Singleton<ApiManager>.Instance.serverDateTime != null)
            {
                TryToCheckServerTime(Singleton<ApiManager>.Instance.serverDateTime.Value);
            }
            else
            {
                // Asks the server for the time and runs the DateTime check in the callback, after
                // this method has returned.
                Singleton<ApiManager>.Instance.GetTime(result =>
                {
                    ServerDateTime serverDateTime = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerDateTime>(result.ToString());
                    System.DateTime timeAsDate = ParseDateTime.GetDate(serverDateTime.datetime, null);

                    TryToCheckServerTime(timeAsDate);
                }, null, null, false);
            }
        }
    }

    private void OnApplicationPause(bool paused)
    {
        // The null check covers a resume that arrives before Start has loaded the data.
        if (detectionOfCheatingData != null && paused == false && WasCheatingDetectedSeveralTimes() == false)
        {
            detectionOfCheatingData.datesWhenGameStartedOrResumed.Add(System.DateTime.UtcNow);
            TryToCheckAreDatesInCorrectOrder();
            TryToCheckServerTime(false);
        }
    }

    private void SaveDetectionOfCheatingOnline()
    {
        Singleton<ApiManager>.Instance.SaveDetectionOfCheating(() => { detectionOfCheatingData.detectionOfCheatingWasNotSavedOnline = false; },
            () => { detectionOfCheatingData.detectionOfCheatingWasNotSavedOnline = true; });
    }
}
