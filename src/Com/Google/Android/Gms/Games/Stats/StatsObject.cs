/*
 * Exposes a Java games Stats object to C# through JNI, forwarding player-stats requests and
 * wrapping the returned Java handle as a typed pending result.
 */
using Com.Google.Android.Gms.Common.Api;
using Google.Developers;
using System;
using UnityEngine;

namespace Com.Google.Android.Gms.Games.Stats
{
    public class StatsObject : JavaObjWrapper, Stats
    {
        private const string Class = "com/google/android/gms/games/stats/Stats";

        public StatsObject(IntPtr jobject) : base(jobject)
        {
        }

        public PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient p0, bool p1)
        {
            // The signature string must match the Java method exactly (a GoogleApiClient and a
            // boolean in, a PendingResult out), and the call yields the result as a raw IntPtr
            // handle.
            var returnValue = InvokeCall<IntPtr>("loadPlayerStats", "(Lcom/google/android/gms/common/api/GoogleApiClient;Z)Lcom/google/android/gms/common/api/PendingResult;", p0, p1);
            return new PendingResult<Stats_LoadPlayerStatsResultObject>(returnValue);
        }
    }
}
