// Stands in for the Java bindings of Google Play Games (Google.Developers.JavaObjWrapper, Com.Google.Android.Gms.*).
// There is no Java VM here: as Unity's JNI does off an Android device, a call answers the default value.
using System;
using Com.Google.Android.Gms.Common.Api;
using Google.Developers;

namespace Google.Developers
{
	public class JavaObjWrapper
	{
		public IntPtr RawObject { get; }

		public JavaObjWrapper(IntPtr rawObject)
		{
			RawObject = rawObject;
		}

		public T InvokeCall<T>(string name, string sig, params object[] args)
		{
			if (RawObject == IntPtr.Zero) throw new InvalidOperationException("Java object is null: cannot call " + name + sig);
			return default(T);
		}
	}
}

namespace Com.Google.Android.Gms.Common.Api
{
	public class GoogleApiClient : JavaObjWrapper
	{
		public GoogleApiClient(IntPtr rawObject) : base(rawObject) { }
	}

	public class PendingResult<R> : JavaObjWrapper where R : JavaObjWrapper
	{
		public PendingResult(IntPtr rawObject) : base(rawObject) { }
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats
	{
		PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient p0, bool p1);
	}

	public class Stats_LoadPlayerStatsResultObject : JavaObjWrapper
	{
		public Stats_LoadPlayerStatsResultObject(IntPtr rawObject) : base(rawObject) { }
	}
}
