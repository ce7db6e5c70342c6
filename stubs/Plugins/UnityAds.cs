// Stands in for Unity Ads (UnityEngine.Advertisements): an ad is ready whenever none is showing, and shows at once to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isShowing { get; private set; }

		public static bool IsReady(string placementId = null) => !isShowing;

		public static void Show(string placementId = null, ShowOptions showOptions = null)
		{
			if (!IsReady(placementId)) { showOptions?.resultCallback?.Invoke(ShowResult.Failed); return; }
			isShowing = true;
			Debug.Log("Advertisement shown: " + (placementId ?? "default placement"));
			isShowing = false;
			showOptions?.resultCallback?.Invoke(ShowResult.Finished);
		}
	}
}
