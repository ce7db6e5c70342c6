/*
 * Stops the device screen from dimming or locking once this component starts.
 */
using UnityEngine;

public class DisableLockingScreen : MonoBehaviour
{
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
}
