using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class Ads : Singleton<Ads>
{
    protected Ads() {}

    private const string rewardedPlacement = "rewardedVideo";
    private const float availabilityCheckFrequency = 1f;
    // The app is paused while an ad plays: a resume within this time after the ad closed is the ad's, not the player's
    private const double secondsAfterAdCountedAsJustShown = 5;

    private DateTime timeWhenAdWasClosed = DateTime.MinValue;
    private bool adIsShowing;
    private bool wasAdAvailable;

    private void Start()
    {
        StartCoroutine(CheckAdAvailability());
    }

    // AdButtons listen to "adAvailabilityChanged"
    private IEnumerator CheckAdAvailability()
    {
        while (true)
        {
            if (IsAdAvailable() != wasAdAvailable)
            {
                wasAdAvailable = !wasAdAvailable;
                EventManager.TriggerEvent("adAvailabilityChanged");
            }
            yield return new WaitForSeconds(availabilityCheckFrequency);
        }
    }

    public bool IsAdAvailable()
    {
        return !adIsShowing && Advertisement.IsReady();
    }

    public void ShowAd()
    {
        if (!IsAdAvailable())
            return;

        adIsShowing = true;
        Advertisement.Show(rewardedPlacement, new ShowOptions { resultCallback = OnAdClosed });
    }

    private void OnAdClosed(ShowResult result)
    {
        adIsShowing = false;
        timeWhenAdWasClosed = DateTime.UtcNow;
        if (result == ShowResult.Failed)
            Debug.LogWarning("Ad could not be shown");
    }

    public bool WasAdJustShown()
    {
        return adIsShowing || (DateTime.UtcNow - timeWhenAdWasClosed).TotalSeconds < secondsAfterAdCountedAsJustShown;
    }
}
