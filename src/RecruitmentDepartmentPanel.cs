/*
 * Drives the recruitment panel. ShowPanel asks PanelManager to open a large panel and passes it
 * two callbacks. The first sets the title, wires the advert and crystal buttons that replace
 * workers, starts the refresh countdown and fills the rows from the given list. The second redraws
 * the rows from the HumanResources list for the selected stand and shift, then plays the replace
 * animation. WorkerInformationInPanel fills one child row of "Workers" per worker.
 * replaceWorkersAnimation is assigned by the first callback and must be set before
 * PlayReplaceWorkersAnimation runs.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RecruitmentDepartmentPanel : Singleton<RecruitmentDepartmentPanel>
{
	[HideInInspector]
	public int workers = 4;

	[HideInInspector]
	public Animator replaceWorkersAnimation;

	/// <summary>
	/// Starts HumanResources.ReplaceWorkers with the seconds remaining, then rewrites the countdown
	/// every updateUIFrequency seconds. The loop ends once the text object is destroyed, because
	/// Unity's null check is true for destroyed objects.
	/// </summary>
	private IEnumerator UpdateNewWorkersInformation(TextMeshProUGUI text)
	{
		string str = LocalizationManager.GetTextTranslation("Lista pracowników zostanie odświeżona za:");
		StartCoroutine(Singleton<HumanResources>.Instance.ReplaceWorkers(TimeLeftToRefreshListOfWorkers()));
		while (text != null)
		{
			text.text = str + " " + DisplayedLeftTime.WithoutSquareBrackets(TimeLeftToRefreshListOfWorkers());
			yield return new WaitForSeconds(Singleton<HumanResources>.Instance.updateUIFrequency);
		}
	}

	private float TimeLeftToRefreshListOfWorkers()
	{
		// Negative once the appearance time has passed. For example, a time 90 seconds ahead gives
		// 90.
		return (float)(HumanResources.data.timeWhenNewWorkerOffersWillAppear - DateTime.UtcNow).TotalSeconds;
	}

	public void ShowPanel(List<Worker> oldWorkers)
	{
		UnityAction<GameObject> initializePanel = delegate(GameObject panel)
		{
			// Stands other than "Konserwator" get the "Stanowisko - " prefix before translation,
			// so that stand's name is translated alone.
			panel.transform.Find("Title").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation(((Singleton<HumanResources>.Instance.selectedStandName != "Konserwator") ? "Stanowisko - " : string.Empty) + Singleton<HumanResources>.Instance.selectedStandName);
			replaceWorkersAnimation = panel.GetComponent<Animator>();
			panel.transform.Find("Replace workers advertisement").GetComponent<Button>().onClick.AddListener(delegate
			{
				Singleton<Ads>.Instance.ShowAd();
				Singleton<HumanResources>.Instance.ReplaceWorkersAdvertisement();
			});
			Button replaceWorkersCrystalsButton = panel.transform.Find("Replace workers currency").GetComponent<Button>();
			replaceWorkersCrystalsButton.onClick.AddListener(delegate
			{
				Singleton<HumanResources>.Instance.ReplaceWorkersCrystals();
			});
			// The label shows the crystal price followed by the crystal sprite tag, and the
			// PayButton is priced with the same value.
			PayButton payButton = replaceWorkersCrystalsButton.gameObject.AddComponent<PayButton>();
			payButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Singleton<HumanResources>.Instance.replaceWorkersPriceInCrystals + " " + Sprites.crystalsSprite;
			payButton.SetTypeAndPrice(PayButtonType.Crystals, Singleton<HumanResources>.Instance.replaceWorkersPriceInCrystals);
			TextMeshProUGUI timerText = panel.transform.Find("Employee list will be refreshed in").GetComponent<TextMeshProUGUI>();
			StartCoroutine(UpdateNewWorkersInformation(timerText));
			WorkerInformationInPanel(oldWorkers, panel);
			Singleton<Tutorial>.Instance.TryToShow(TutorialStep.SelectingWorker, null, 0f);
		};
		UnityAction<GameObject> onWorkersReplaced = delegate(GameObject panel)
		{
			WorkerInformationInPanel(Singleton<HumanResources>.Instance.GetWorkersForStandAndShift(), panel);
			StartCoroutine(PlayReplaceWorkersAnimation());
		};
		// The last delegate hides the worker-selection tutorial step and reopens AllWorkersPanel.
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "Dział zatrudnienia", Background.Large, Panel.RecruitmentDepartment, false, null, initializePanel, onWorkersReplaced, null, null, delegate
		{
			Singleton<Tutorial>.Instance.TryToHide(TutorialStep.SelectingWorker);
			Singleton<AllWorkersPanel>.Instance.ShowPanel(false);
		}, false, false);
	}

	private void WorkerInformationInPanel(List<Worker> workers, GameObject panel)
	{
		// Rows are matched to workers by sibling index. With 3 workers and 4 rows, the row at
		// index 3 is hidden and skipped.
		foreach (Transform item in panel.transform.Find("Workers"))
		{
			int index = item.GetSiblingIndex();
			item.gameObject.SetActive(index < workers.Count);
			if (index >= workers.Count)
			{
				continue;
			}
			item.transform.Find("Image/Worker image").GetComponent<Image>().sprite = Singleton<HumanResources>.Instance.GetWorkerSprite(workers[index]);
			GameObject information = item.transform.Find("Information").gameObject;
			information.transform.Find("Worker name").GetComponent<Text>().text = workers[index].name;
			information.transform.Find("Available training").GetComponent<Text>().text = Singleton<HumanResources>.Instance.GetTrainingInformation(workers[index]);
			information.transform.Find("Perk").GetComponent<TextMeshProUGUI>().text = Singleton<HumanResources>.Instance.GetPerkInformation(workers[index]);
			information.transform.Find("Wages").GetComponent<TextMeshProUGUI>().text = Singleton<HumanResources>.Instance.GetWagesInformation(workers[index], true);
			Button button = item.transform.Find("Employ").gameObject.GetComponent<Button>();
			// Clearing old listeners stops repeated redraws from stacking several hire actions on
			// one button.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(delegate
			{
				// index is declared inside the loop, so each button's closure hires the worker of
				// its own row.
				Singleton<HumanResources>.Instance.EmployWorker(workers[index]);
				Singleton<PanelManager>.Instance.TryToClosePanel(Panel.RecruitmentDepartment);
			});
			PayButton payButton = button.GetComponent<PayButton>();
			// Workers hired for crystals get a priced label and a PayButton, reusing an existing
			// one. Otherwise any PayButton left from an earlier redraw is removed, the plain label
			// is restored and the button is made interactable.
			if (workers[index].hiredByPayingCrystals)
			{
				button.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Zatrudnij") + " " + Singleton<HumanResources>.Instance.hiringWorkerPriceInCrystals + " " + Sprites.crystalsSprite;
				if (payButton == null)
				{
					payButton = button.gameObject.AddComponent<PayButton>();
				}
				payButton.SetTypeAndPrice(PayButtonType.Crystals, Singleton<HumanResources>.Instance.hiringWorkerPriceInCrystals);
			}
			else if (payButton != null)
			{
				button.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Zatrudnij");
				Destroy(payButton);
				button.interactable = true;
			}
		}
	}

	public IEnumerator PlayReplaceWorkersAnimation()
	{
		string animationTag = "Replace workers";
		// Setting the bool true for half a second and then false gives the animator a short pulse
		// instead of a state that stays on.
		replaceWorkersAnimation.SetBool(animationTag, true);
		yield return new WaitForSeconds(0.5f);
		replaceWorkersAnimation.SetBool(animationTag, false);
	}
}
