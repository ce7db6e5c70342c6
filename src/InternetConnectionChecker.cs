/*
 * Reports through callbacks whether the device can reach the internet, reusing a result for five
 * seconds after each check. Within that window a caller's callback runs at once with the kept
 * result; otherwise it is queued and a single coroutine checks network reachability and then pings
 * with a five-second timeout. When the check ends, every queued callback gets the same result, the
 * queue is emptied and the kept result is refreshed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class InternetConnectionChecker : Singleton<InternetConnectionChecker> {
    private const string _address = "8.8.8.8";
    private const int _timeOut = 5;

    private float _timeCheck;
    private bool _result;
    private bool _needsNewCheck = true;
    private bool _isChecking;

    private const float _WAIT_TIME = 5f;

    private readonly List<UnityAction<bool>> _listeners = new List<UnityAction<bool>>();

    protected InternetConnectionChecker() { }

    private static bool IsNetworkReachable() {
        return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
    }

    public static void CheckConnection(UnityAction<bool> callback) {
        Instance._CheckConnection(callback);
    }

    // Checks anew even if a recent result is kept (e.g. after a request failed).
    public static void RecheckConnection(UnityAction<bool> callback) {
        Instance._needsNewCheck = true;
        Instance._CheckConnection(callback);
    }

    private void _CheckConnection(UnityAction<bool> callback) {
        // A result stored at time 10 is reused until time 15, unless a recheck has set the flag.
        if (_needsNewCheck == false && Time.time - _timeCheck < _WAIT_TIME)
        {
            callback(_result);
            return;
        }

        AddCallback(callback);

        // Callers arriving during a running check only join the queue, so one ping serves them
        // all.
        if (_isChecking == false)
        {
            StartCoroutine(IsConnectedCoroutine());
        }
    }

    private void AddCallback(UnityAction<bool> callback) {
        _listeners.Add(callback);
    }

    private IEnumerator IsConnectedCoroutine() {
        _isChecking = true;

        if (!IsNetworkReachable())
        {
            CompleteWithResult(false);
            yield break;
        }

        Ping ping = new Ping(_address);
        float sTime = Time.time;
        bool isTimeout = false;

        while (!isTimeout) {
            if (ping.isDone)
            {
                // A negative ping time means the ping failed.
                CompleteWithResult(ping.time >= 0);
                yield break;
            }

            isTimeout = (Time.time - sTime) >= _timeOut;
            if (!isTimeout)
            {
                yield return null;
            }
        }

        // Once the timeout passes without the ping finishing, this reports false.
        CompleteWithResult(ping.isDone && ping.time >= 0);
    }

    private void CompleteWithResult(bool result) {
        _timeCheck = Time.time;
        _result = result;
        _needsNewCheck = false;

        for (int i = 0; i < _listeners.Count; i++) {
            _listeners[i].Invoke(result);
        }

        // The queue is cleared only after every callback has been invoked.
        _listeners.Clear();
        _isChecking = false;
    }
}
