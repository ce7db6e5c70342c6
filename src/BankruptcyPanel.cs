/*
 * Opens the bankruptcy panel through the panel manager, and its setup callback wires the New game
 * button to start the new-game coroutine and the Close button to request closing the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class BankruptcyPanel : Singleton<BankruptcyPanel>
{
	public void Show()
	{
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "Upadłość", Background.Large, Panel.Bankruptcy, true, Direction.Left, delegate(GameObject panel)
		{
			panel.transform.Find("New game").GetComponent<Button>().onClick.AddListener(delegate
			{
				base.StartCoroutine(Singleton<Bankruptcy>.Instance.NewGame());
			});
			panel.transform.Find("Close").GetComponent<Button>().onClick.AddListener(delegate
			{
				Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Bankruptcy);
			});
		}, null, null, null, null, false, false);
	}
}
