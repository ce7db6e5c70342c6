/*
 * Drives the tasks screen. Show picks one of three panel layouts from the shared Tasks state, asks
 * PanelManager to open it, and fills it through a callback that wires buttons to Tasks actions.
 * Coroutines started here redraw countdown or progress text every refreshTime seconds, and each
 * stops once the state leaves the one it serves. The second callback passed to ShowPanel closes
 * the panel and calls Show(false), so the layout is rebuilt from the current state.
 */
using System.Collections;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TasksPanel : Singleton<TasksPanel>
{
	/// <summary>
	/// Read from Tasks on every access and never cached, so the polling loops see state changes as
	/// soon as they happen.
	/// </summary>
	private TasksState state
	{
		get
		{
			return Singleton<Tasks>.Instance.state;
		}
	}

	/// <summary>
	/// Assigned only when the select-task layout is built, and used by PlayReplaceTasksAnimation.
	/// </summary>
	private Animator anim;

	private float refreshTime = 1f;

	public void Show(bool forceOpen)
	{
		// With the Testing shorterTime flag on, the wait is set to 0.003 hours, about 11 seconds.
		if(Singleton<Testing>.Instance != null && Singleton<Testing>.Instance.shorterTime)
			Singleton<Tasks>.Instance.timeForNewTasksToBeAvailableInHours = 0.003f;
		// The remaining time is negative once the deadline has passed and is clamped to 0 below.
		// For example, a deadline 90 s away waits 90 s, while one already past triggers the check
		// at once.
		float totalSeconds = (float)(Singleton<Tasks>.Instance.timeWhenNewTasksWillBeAvailable - Player.DateTimeUtcNow()).TotalSeconds;
		StartCoroutine(CheckIfWaitingTimeWasFinished(totalSeconds <= 0 ? 0 : totalSeconds));
		Panel panel = Panel.SelectTask;
		// SelectTask is the default, so NotSelected and any other state use the selection layout.
		if(state == TasksState.Selected)
			panel = Panel.TaskSelected;
		else if(state == TasksState.WaitingForNewTask)
			panel = Panel.WaitingForNewTask;
		// The TasksFinished background is used only while waiting for new tasks.
		Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Zadania", state == TasksState.WaitingForNewTask ? Background.TasksFinished : Background.Tasks, panel, forceOpen, Direction.Right, gameObject =>
			{
				if(state == TasksState.NotSelected)
					InstantiateSelectTaskPanel(gameObject);
				else if(state == TasksState.Selected)
					InstantiateTaskSelectedPanel(gameObject);
				else
					InstantiateWaitingForNewTaskPanel(gameObject);
			}, gameObject =>
			{
				Singleton<PanelManager>.Instance.TryToClosePanel(panel);
				Show(false);
			}, null, null, null, false, false);
	}

	private void InstantiateSelectTaskPanel(GameObject panel)
	{
		// Called before tasksToSelectFrom is read, and "Tasks" must have a child for each of the
		// numberOfTasksToSelectFrom entries.
		Singleton<Tasks>.Instance.OnInstantiateSelectTaskPanel();
		GameObject tasks = panel.transform.Find("Tasks").gameObject;
		anim = tasks.GetComponent<Animator>();
		for(int i = 0; i < Singleton<Tasks>.Instance.numberOfTasksToSelectFrom; i++)
		{
			Task task = Singleton<Tasks>.Instance.tasksToSelectFrom[i];
			GameObject taskContainer = tasks.transform.GetChild(i).gameObject;
			InformationInTaskContainer(task, taskContainer);
			// The task is captured per iteration, so each Accept button accepts its own task.
			taskContainer.transform.Find("Accept").GetComponent<Button>().onClick.AddListener(() => Singleton<Tasks>.Instance.AcceptTask(task));
		}
		panel.transform.Find("Change tasks").GetComponent<Button>().onClick.AddListener(delegate
		{
			Singleton<Ads>.Instance.ShowAd();
			Singleton<Tasks>.Instance.ChangeTasks();
		});
	}

	private void InformationInTaskContainer(Task task, GameObject container)
	{
		container.transform.Find("Image/Car image").GetComponent<Image>().sprite = Singleton<Production>.Instance.GetCarSprite(task.carId);
		container.transform.Find("Information/Task").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Wyprodukuj") + " <b>" + task.numberOfCarsToBuild + "</b> " + task.carName + "\n" + LocalizationManager.GetTextTranslation("Czas:") + " " + DisplayedLeftTime.WithSquareBrackets(task.time);
		// Money is always shown, while fans and crystals appear only when above zero. A zero value
		// becomes an empty string, leaving just the separating spaces.
		container.transform.Find("Information/Prices amount").GetComponent<TextMeshProUGUI>().text = DisplayedAmount.GetDisplayedAmount(task.priceMoney) + Sprites.moneySprite + " " + (task.priceFans > 0 ? DisplayedAmount.GetDisplayedAmount(task.priceFans) + Sprites.fansSprite : string.Empty) + " " + (task.priceCrystals > 0 ? DisplayedAmount.GetDisplayedAmount(task.priceCrystals) + Sprites.crystalsSprite : string.Empty);
	}

	private void InstantiateWaitingForNewTaskPanel(GameObject panel)
	{
		TextMeshProUGUI leftTimeText = panel.transform.Find("Left time").GetComponent<TextMeshProUGUI>();
		StartCoroutine(UpdateTimeWhenNewTaskWillBeAvailable(leftTimeText));
		Button skipButton = panel.transform.Find("Skip").GetComponent<Button>();
		skipButton.onClick.AddListener(delegate
		{
			// New tasks are made available with a notification before the crystal price is
			// subtracted. The PayButton added below is given the same price.
			Singleton<Tasks>.Instance.NewTasksAreAvailable(true);
			Player.SubtractCrystals(Singleton<Tasks>.Instance.priceInCrystalsToSkipWaiting);
		});
		skipButton.gameObject.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Pomiń") + " " + Singleton<Tasks>.Instance.priceInCrystalsToSkipWaiting.ToString() + " " + Sprites.crystalsSprite;
		skipButton.gameObject.AddComponent<PayButton>().SetTypeAndPrice(PayButtonType.Crystals, Singleton<Tasks>.Instance.priceInCrystalsToSkipWaiting);
	}

	private void InstantiateTaskSelectedPanel(GameObject panel)
	{
		GameObject taskContainer = panel.transform.Find("Task container").gameObject;
		InformationInTaskContainer(Singleton<Tasks>.Instance.selectedTask, taskContainer);
		TextMeshProUGUI timeLeft = panel.transform.Find("Progress").GetComponent<TextMeshProUGUI>();
		StartCoroutine(UpdateTaskProgress(timeLeft));
		panel.transform.Find("Cancel the task").GetComponent<Button>().onClick.AddListener(CancelTask);
	}

	void CancelTask()
	{
		// Cancelling goes through the not-completed path, passing 0f and the current selected
		// task.
		StartCoroutine(Singleton<Tasks>.Instance.TaskWasNotCompleted(0f, Singleton<Tasks>.Instance.selectedTask));
	}

	IEnumerator CheckIfWaitingTimeWasFinished(float _totalSeconds)
	{
		if(_totalSeconds > 0)
			yield return new WaitForSeconds(_totalSeconds);
		// A notification is shown only if the coroutine actually waited. An already-expired wait
		// makes tasks available silently.
		bool showGameNotification = _totalSeconds > 0;
		// The state is checked again after the wait, so nothing happens if the state left
		// WaitingForNewTask in the meantime.
		if(state == TasksState.WaitingForNewTask)
			Singleton<Tasks>.Instance.NewTasksAreAvailable(showGameNotification);
	}

	IEnumerator UpdateTimeWhenNewTaskWillBeAvailable(TextMeshProUGUI _text)
	{
		// The text is set at once and then every refreshTime seconds. The loop ends when the state
		// changes.
		while(state == TasksState.WaitingForNewTask)
		{
			float totalTimeInSeconds = (float)(Singleton<Tasks>.Instance.timeWhenNewTasksWillBeAvailable - Player.DateTimeUtcNow()).TotalSeconds;
			_text.text = LocalizationManager.GetTextTranslation("Nowe zadania za:") + " <b>" + DisplayedLeftTime.WithoutSquareBracketsAndWithoutZeros(totalTimeInSeconds) + "</b>";
			yield return new WaitForSeconds(refreshTime);
		}
	}

	IEnumerator UpdateTaskProgress(TextMeshProUGUI _text)
	{
		while(state == TasksState.Selected)
		{
			float totalTimeInSeconds = (float)(Singleton<Tasks>.Instance.selectedTask.FinishTime() - Player.DateTimeUtcNow()).TotalSeconds;
			_text.text = "<b>" + LocalizationManager.GetTextTranslation("Progres:") + "</b>\n" + LocalizationManager.GetTextTranslation("Wyprodukowano:") + " <b>" + Singleton<Tasks>.Instance.numberOfCarsBuilt + "</b> / " + Singleton<Tasks>.Instance.selectedTask.numberOfCarsToBuild + "\n" + LocalizationManager.GetTextTranslation("Pozostało:") + " <b>" + DisplayedLeftTime.WithoutSquareBracketsAndWithoutZeros(totalTimeInSeconds);
			yield return new WaitForSeconds(refreshTime);
		}
	}

	public IEnumerator PlayReplaceTasksAnimation()
	{
		string boolName = "Replace tasks";
		// The bool stays true for 0.5 s and is then reset, so the animator sees it only briefly.
		anim.SetBool(boolName, true);
		float time = 0.5f;
		yield return new WaitForSeconds(time);
		anim.SetBool(boolName, false);
	}
}
