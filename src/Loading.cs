/*
 * Keeps rails hidden behind a loading panel for one frame after Start, then closes the panel and
 * shows rails. A separate waiting panel remembers a url and closes only when that same url is
 * reported back.
 */
using UnityEngine;
using System.Collections;

public class Loading : Singleton<Loading>
{
	public GameObject rails;

	/// <summary>
	/// Start reads this and then resets it to true, so setting it false skips the loading panel for
	/// only the next Start.
	/// </summary>
	public static bool showPanelInStartFunction = true;

	[HideInInspector]
	public string waitingForServerResponseUrl;
	
	void Start()
	{
        if (Loading.showPanelInStartFunction)
        {
            rails.SetActive(false);

            ShowSceneLoadingPanel();
            StartCoroutine(HidePanelAndShowRailsInNextFrame());
        }

        Loading.showPanelInStartFunction = true;
    }

	public void ShowSceneLoadingPanel()
	{
		PanelManager.Instance.
		ShowPanel (gameObject, string.Empty, Background.LargeRectangular, Panel.SceneLoading, false, null, null, null, null, null, null, false, true);
	}

	IEnumerator HidePanelAndShowRailsInNextFrame()
	{
		// Waits one frame before closing the panel.
		yield return null;

		PanelManager.Instance.
		TryToClosePanel(Panel.SceneLoading);

		rails.SetActive(true);
	}

	public void ShowWaitingForServerResponsePanel(string url)
	{
		waitingForServerResponseUrl = url;

		PanelManager.Instance.
		ShowPanel (gameObject, string.Empty, Background.SmallMultiColor, Panel.WaitingForServerResponse, false, null, Show, null, null, null, null, false, true);
	}

	/// <summary>
	/// Passed as the panel callback; needs a child named "Loading" with an Animator.
	/// </summary>
	static void Show(GameObject gameObjectWithLoadingPanel)
	{
		Transform tLoading = gameObjectWithLoadingPanel.transform;
		Transform tJimmy = tLoading.Find("Loading");
		
		Animator animatorJimmy = tJimmy.GetComponent<Animator>();
		animatorJimmy.SetBool("Slow pulse", true);
	}
	
	public void TryToHideWaitingForServerResponsePanel(string url)
	{
		// A different url leaves the panel open; clearing the url afterwards makes a repeated
		// report do nothing.
		if(string.Equals(waitingForServerResponseUrl, url))
		{
			PanelManager.Instance.
			TryToClosePanel(Panel.WaitingForServerResponse);

			waitingForServerResponseUrl = string.Empty;
		}
	}
}
