/*
 * Shows the training panel for one worker and starts the training the player picks. ShowPanel
 * stores the worker, hides the training tutorial step and has PanelManager build the panel. The
 * build callback fills in the name, the available training, the training time and one button per
 * characteristic. Each button shows the current and maximum value and is enabled only when
 * HumanResources.CanTrain allows it. A click starts the training, closes this panel and refreshes
 * the all-workers panel.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrainingPanel : Singleton<TrainingPanel>
{
	/// <summary>
	/// Parallel to characteristicNames and to the order of Characteristics.Values (accuracy, speed,
	/// strength); the index i is the characteristic number passed to HumanResources.
	/// </summary>
	private readonly string[] characteristics = { "Accuracy", "Speed", "Strength" };
	private readonly string[] characteristicNames = { "Dokładność", "Szybkość", "Wytrzymałość" };
	private Worker workerToTrain;

	private void Train(int characteristic)
	{
		Singleton<HumanResources>.Instance.StartTraining(workerToTrain, characteristic);
		Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Training);
		Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.AllWorkers);
	}

	public void ShowPanel(Worker worker)
	{
		workerToTrain = worker;
		Singleton<Tutorial>.Instance.TryToHide(TutorialStep.TrainingOfWorker);
		Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.Small, Panel.Training, false, null, delegate(GameObject newPanel)
		{
			HumanResources humanResources = Singleton<HumanResources>.Instance;
			newPanel.transform.Find("Name").GetComponent<Text>().text = worker.name;
			newPanel.transform.Find("Available training").GetComponent<TextMeshProUGUI>().text = humanResources.GetTrainingInformation(worker);
			newPanel.transform.Find("Training time").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Czas szkolenia:") + " " + DisplayedLeftTime.WithoutSquareBrackets(humanResources.GetTrainingTimeInSeconds(worker));
			int[] values = worker.characteristics.Values(false), maxValues = worker.characteristics.Values(true);
			for (int i = 0; i < characteristics.Length; i++)
			{
				// The for variable is shared by every closure, so without this copy each listener
				// would see 3 after the loop and pass an index past the last characteristic.
				int characteristic = i;
				Button trainButton = newPanel.transform.Find("Characteristics/" + characteristics[i]).GetComponent<Button>();
				trainButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation(characteristicNames[i]) + " " + values[i] + "/" + maxValues[i];
				trainButton.interactable = humanResources.CanTrain(worker, characteristic);
				trainButton.onClick.AddListener(() => Train(characteristic));
			}
		}, null, null, null, null, false, false);
	}
}
