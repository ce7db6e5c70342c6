/*
 * Plain data record with no logic: an int detection value starting at 0, a list of start or resume
 * times, and an unsaved-online flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class DetectionOfCheatingData{
    public int cheatingWasDetected = 0;
    public List<DateTime> datesWhenGameStartedOrResumed = new List<DateTime>();
    public bool detectionOfCheatingWasNotSavedOnline = false;
}
