// Stands in for Fabric Crashlytics: reports go to the console instead of the Crashlytics service.
using UnityEngine;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		static string userName;

		public static void SetUserName(string name)
		{
			userName = name;
			Debug.Log("Crashlytics: user name " + name);
		}

		public static void RecordCustomException(string name, string reason, string stackTraceString)
		{
			Debug.Log("Crashlytics: custom exception (user " + userName + "): " + name + ": " + reason + "\n" + stackTraceString);
		}
	}
}
