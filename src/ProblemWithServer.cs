/*
 * Shows a server-problem panel through the panel manager and hooks the panel's Close button so
 * that clicking it asks the manager to close that same panel.
 */
using UnityEngine;

public class ProblemWithServer : Singleton<ProblemWithServer>
{
	public void TryToShowPanel()
	{
		// Returning while the panel is already visible keeps repeated calls from opening a second
		// copy.
		if (PanelManager.Instance.IsPanelVisible(Panel.ProblemWithServer))
		{
			return;
		}
		PanelManager.Instance.ShowPanel(
			base.gameObject,
			string.Empty,
			Background.DarkBlue,
			Panel.ProblemWithServer,
			true,
			Direction.Left,
			ShowElements,
			null,
			null,
			null,
			null,
			false,
			false
		);
	}

	private static void ShowElements(GameObject go)
	{
		// Handed to ShowPanel as a callback; it finds the child named "Close" under the given
		// object.
		go.transform.Find("Close").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate
		{
			PanelManager.Instance.TryToClosePanel(Panel.ProblemWithServer);
		});
	}
}
