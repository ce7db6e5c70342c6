/*
 * Builds and refreshes the personnel panel, which has one container per stand followed by
 * maintenance slots. ShowPanel passes InitializePanel to PanelManager as the setup callback.
 * InitializePanel wires the perks-explanation and shift buttons, then InformationPanel fills each
 * stand container with either the employed worker's details or an employ button. For each worker
 * who is not a maintenance person, a coroutine refreshes the training and energy display every
 * second until the container is destroyed. The shiftsButtons list is state shared with
 * ToggleShiftButtons, which disables the button of the currently selected shift.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AllWorkersPanel : Singleton<AllWorkersPanel>
{
	private List<Button> shiftsButtons = new List<Button>();
	private float updateTimeInSeconds = 1f;

	public void ShowPanel(bool playSound)
	{
		// The first delegate closes the panel and reopens it without sound, so the panel is
		// rebuilt through InitializePanel. The last delegate saves the human-resources data.
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "Dział personalny", Background.Blue, Panel.AllWorkers, playSound, Direction.Left, InitializePanel, delegate
		{
			Singleton<PanelManager>.Instance.TryToClosePanel(Panel.AllWorkers);
			ShowPanel(false);
		}, null, null, delegate
		{
			HumanResources.Save();
		}, false, false);
		Singleton<Tutorial>.Instance.TryToHide(TutorialStep.BuildingOfStand3);
		Singleton<Tutorial>.Instance.TryToHide(TutorialStep.RepairOfStand);
		StartCoroutine(Singleton<Tutorial>.Instance.TryToShowWithDelay(TutorialStep.HumanResources));
	}

	private void InitializePanel(GameObject allWorkersPanel)
	{
		StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.AllWorkers, allWorkersPanel.transform.Find("Mask").GetComponent<ScrollRect>(), false, false));
		Button.ButtonClickedEvent onClick = allWorkersPanel.transform.Find("Explanation of perks").GetComponent<Button>().onClick;
		onClick.AddListener(delegate
		{
			Singleton<ExplanationOfPerksPanel>.Instance.ShowPanel();
		});
		// InitializePanel runs on every show, so clearing the list keeps only this panel's
		// buttons. Stale entries would make list indexes stop matching the sibling order that
		// ToggleShiftButtons depends on.
		shiftsButtons.Clear();
		foreach (Transform shiftButton in allWorkersPanel.transform.Find("Shift"))
		{
			// Each listener captures its own shift transform, so it passes that button's sibling
			// position. For example, the third child selects shift 2.
			Transform shift = shiftButton;
			Button item = shift.GetComponent<Button>();
			item.onClick.AddListener(delegate
			{
				Singleton<HumanResources>.Instance.SelectShift(shift.GetSiblingIndex());
			});
			shiftsButtons.Add(item);
		}

		ToggleShiftButtons();

		InformationPanel(allWorkersPanel);
	}

	private void InformationInEmployedWorkerContainer(Worker worker, GameObject employedWorkerContainer)
	{
		employedWorkerContainer.transform.Find("Image/Worker image").GetComponent<Image>().sprite = Singleton<HumanResources>.Instance.GetWorkerSprite(worker);
		FlashAnimation(worker, employedWorkerContainer);
		GameObject information = employedWorkerContainer.transform.Find("Information").gameObject;
		information.transform.Find("Worker name").GetComponent<Text>().text = worker.name;
		information.transform.Find("Available training").GetComponent<TextMeshProUGUI>().text = Singleton<HumanResources>.Instance.GetTrainingInformation(worker);
		information.transform.Find("Perk").GetComponent<TextMeshProUGUI>().text = Singleton<HumanResources>.Instance.GetPerkInformation(worker);
		information.transform.Find("Wages").GetComponent<TextMeshProUGUI>().text = Singleton<HumanResources>.Instance.GetWagesInformation(worker, true);
		GameObject buttons = employedWorkerContainer.transform.Find("Buttons").gameObject;
		buttons.transform.Find("Dismiss").GetComponent<Button>().onClick.AddListener(delegate
		{
			Singleton<DismissPanel>.Instance.ShowPanel(worker);
		});
		buttons.transform.Find("Transfer").GetComponent<Button>().onClick.AddListener(delegate
		{
			Singleton<TransferPanel>.Instance.ShowPanel(worker);
		});
		Button trainingButton = buttons.transform.Find("Training").GetComponent<Button>();
		// Maintenance persons get no training button, no energy panel and no update coroutine. The
		// Energy object can be destroyed here because only UpdateWorkerContainer reads it, and
		// that coroutine never starts for these workers.
		if (worker.IsMaintenancePerson())
		{
			Object.Destroy(trainingButton.gameObject);
			Object.Destroy(employedWorkerContainer.transform.Find("Energy").gameObject);
		}
		else
		{
			trainingButton.onClick.AddListener(delegate
			{
				Singleton<TrainingPanel>.Instance.ShowPanel(worker);
			});
			StartCoroutine(UpdateWorkerContainer(worker, employedWorkerContainer));
		}
	}

	private void FlashAnimation(Worker worker, GameObject employedWorkerContainer)
	{
		// Worker ids are recorded in the persisted human-resources data, so the flash animation
		// plays only the first time a given worker is shown.
		if (!HumanResources.data.workersForWhomFlashAnimationWasShown.Contains(worker.id))
		{
			HumanResources.data.workersForWhomFlashAnimationWasShown.Add(worker.id);
			employedWorkerContainer.transform.Find("Image/Flash").GetComponent<Animator>().enabled = true;
		}
	}

	/// <summary>
	/// Unity's overloaded == treats a destroyed GameObject as null, so this becomes true once the
	/// panel or container has been torn down.
	/// </summary>
	private bool WasClosed(GameObject panel)
	{
		return panel == null;
	}

	public void ToggleShiftButtons()
	{
		for (int i = 0; i < shiftsButtons.Count; i++)
		{
			// The selected shift's button is made non-interactable and all others are enabled. For
			// example, with selectedShift 1 only the second button is disabled.
			shiftsButtons[i].interactable = Singleton<HumanResources>.Instance.selectedShift != i;
		}
	}

	private void InformationPanel(GameObject allWorkersPanel)
	{
		foreach (Transform standContainer in allWorkersPanel.transform.Find("Mask/Content"))
		{
			int standIndex = standContainer.GetSiblingIndex();
			// Children at indexes from numberOfStands upward are maintenance slots. For example,
			// with 3 stands, child 3 is the maintenance slot.
			bool isMaintenancePerson = standIndex >= Singleton<ProductionController>.Instance.numberOfStands;
			string standName = isMaintenancePerson ? "Konserwator" : Singleton<ProductionController>.Instance.stands[standIndex].standName;
			standContainer.Find("Title").GetComponent<TextMeshProUGUI>().text = isMaintenancePerson ? LocalizationManager.GetTextTranslation("Konserwator") : LocalizationManager.GetTextTranslation("Stanowisko - " + standName);
			// The worker is looked up by standName, so maintenance slots use the fixed name
			// "Konserwator" instead of a stand's name.
			Worker worker = Singleton<HumanResources>.Instance.WorkerWasEmployedOnStand(standName);
			if (worker != null)
			{
				standContainer.Find("No worker").gameObject.SetActive(value: false);
				GameObject workerEmployed = standContainer.Find("Worker employed").gameObject;
				workerEmployed.SetActive(value: true);
				InformationInEmployedWorkerContainer(worker, workerEmployed);
				continue;
			}
			Button employButton = standContainer.Find("No worker/Employ").GetComponent<Button>();
			employButton.onClick.AddListener(delegate
			{
				Singleton<Tutorial>.Instance.TryToHide(TutorialStep.HumanResources);
				Singleton<HumanResources>.Instance.RecruitmentDepartment(standName);
			});
			// A maintenance slot's employ button is enabled only if the stand just before it was
			// built. For example, with 3 stands, child 3 checks stands[2].
			if (isMaintenancePerson)
			{
				employButton.interactable = Singleton<ProductionController>.Instance.stands[standIndex - 1].WasBuilt();
			}
			else
			{
				employButton.interactable = Singleton<ProductionController>.Instance.stands[standIndex].WasBuilt();
			}
		}
	}

	private IEnumerator UpdateWorkerContainer(Worker worker, GameObject workerContainer)
	{
		TextMeshProUGUI trainingInProgressText = workerContainer.transform.Find("Image/Training in progress").GetComponent<TextMeshProUGUI>();
		GameObject timerPanel = workerContainer.transform.Find("Energy").gameObject;
		TextMeshProUGUI energyLeftText = timerPanel.transform.Find("May work").GetComponent<TextMeshProUGUI>();
		Slider energyLeftProgressBar = timerPanel.transform.Find("Energy left").GetComponent<Slider>();
		// The loop refreshes once per updateTimeInSeconds and ends when the container has been
		// destroyed, which stops the coroutine after the panel closes.
		while (!WasClosed(workerContainer))
		{
			trainingInProgressText.gameObject.SetActive(worker.trains);
			if (worker.trains)
			{
				float trainingTimeLeft = Singleton<HumanResources>.Instance.GetTrainingTimeLeft(worker);
				trainingInProgressText.text = Singleton<HumanResources>.Instance.GetTrainingText(trainingTimeLeft);
			}
			// The text shows the remaining working time in seconds from EnergyInSeconds, while the
			// slider is set to the raw energy value.
			energyLeftText.text = LocalizationManager.GetTextTranslation("Może pracować:") + " " + DisplayedLeftTime.WithSquareBrackets(worker.EnergyInSeconds());
			energyLeftProgressBar.value = worker.energy;
			yield return new WaitForSeconds(updateTimeInSeconds);
		}
	}
}
