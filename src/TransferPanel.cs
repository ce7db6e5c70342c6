/*
 * Shows a transfer dialog for one worker. ShowPanel stores the worker, and the setup callback
 * fills in its name and wires a button for every shift except its current one; a click moves the
 * worker, closes this panel and refreshes the all-workers panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransferPanel : Singleton<TransferPanel>
{
	/// <summary>
	/// Read when a button is clicked, so the latest ShowPanel call decides who moves.
	/// </summary>
	private Worker workerToTransfer;
	private void Transfer(int shift)
	{
		Singleton<HumanResources>.Instance.TransferWorker(workerToTransfer, shift);
		Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Transfer);
		Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.AllWorkers);
	}

	public void ShowPanel(Worker worker)
	{
		workerToTransfer = worker;
		Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.Small, Panel.Transfer, false, null, delegate(GameObject newPanel)
		{
			newPanel.transform.Find("Name").GetComponent<Text>().text = workerToTransfer.name;
			// Inclusive bound, so shifts 0 through numberOfShifts each get a row.
			for (int shift = 0; shift <= Singleton<ProductionController>.Instance.numberOfShifts; shift++)
			{
				string pathToTransferButton = "Shift/" + shift;
				if(shift != workerToTransfer.workInformation.shift)
				{
					Button transferButton = newPanel.transform.Find(pathToTransferButton + "/Transfer").GetComponent<Button>();
					transferButton.onClick.AddListener(() =>
					{
						// Uses the Shift/N row's sibling index instead of shift, because the for
						// variable is shared across iterations and would read numberOfShifts + 1
						// at click time.
						Transfer(transferButton.transform.parent.GetSiblingIndex());
					});
				}
				else
				{
					newPanel.transform.Find(pathToTransferButton + "/Image selected").gameObject.SetActive(false);
					newPanel.transform.Find(pathToTransferButton + "/Image not selected").gameObject.SetActive(true);
					newPanel.transform.Find(pathToTransferButton + "/Transfer").gameObject.SetActive(false);
				}
			}
		}, null, null, null, null, false, false);
	}
}
