/*
 * Drives the daily login reward panel and the pulsing menu button that points to it. Start and
 * Refresh update the reward table, then either rebuild the open panel or pulse the menu button
 * when a reward is waiting. Show gives PanelManager a content generator that binds each reward to
 * its on-screen slot, sets up the collect button and starts a countdown loop.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DailyLoginPanel : Singleton<DailyLoginPanel> {

	public Animator menuPulseAnimator;
	private TextMeshProUGUI timeToNextRewardText;
	private Animator collectButtonAnimator;
	/// <summary>
	/// Seconds between updates of the countdown text.
	/// </summary>
	private float timeBetweenTextRefresh = 1f;
	private string pulse = "Pulse";

	void Start () {
		StartCoroutine (Refresh (0f));
	}

	public IEnumerator Refresh (float time) {
		yield return new WaitForSeconds (time);
		Singleton<DailyLogin>.Instance.UpdateDataInRewardsTable ();

		// Only one branch runs, so a visible panel is rebuilt instead of pulsing the menu.
		if (Singleton<PanelManager>.Instance.IsPanelVisible (Panel.DailyLogin)) {
			Singleton<PanelManager>.Instance.TryToRefreshPanel (Panel.DailyLogin);
		} else if (Singleton<DailyLogin>.Instance.CanRewardBeCollected ()) {
			StartOrStopMenuPulseAnimation (true);
		}
	}

	public void Show (bool wasOpenedByClick) {
		Singleton<DailyLogin>.Instance.UpdateDataInRewardsTable ();
		Singleton<PanelManager>.Instance.ShowPanel (
			gameObject,
			"Codzienne logowanie",
			Background.CvsHere,
			Panel.DailyLogin,
			wasOpenedByClick,
			Direction.Right, 
			GenerateContentForPanel,
			(GameObject g) => {
				// Closing and then reopening with wasOpenedByClick false runs
				// GenerateContentForPanel again on fresh reward data.
				Singleton<PanelManager>.Instance.TryToClosePanel (Panel.DailyLogin);
				Show (false);
			}, 
			null,
			null,
			() => Singleton<TopBarPaymentAnimation>.Instance.PanelsOnTop (),
			false,
			false
        );

		// Opening the panel stops the menu pulse that Refresh may have started.
		StartOrStopMenuPulseAnimation (false);
		Singleton<TopBarPaymentAnimation>.Instance.TopBarOnTop ();
	}

	private void GenerateContentForPanel (GameObject panel) {
		DailyLoginReward[] rewards = Singleton<DailyLogin>.Instance.rewards;
		for (int i = 0; i < rewards.Length; i++) {
			// Rewards match children of "Rewards" by index, so the panel needs at least
			// rewards.Length children in the same order.
			rewards[i].frame = panel.transform.Find ("Rewards").GetChild (i).Find ("Frame").gameObject;
			rewards[i].tick = panel.transform.Find ("Rewards").GetChild (i).Find ("Collected").gameObject;
			if (rewards[i].IsRewardMoney ()) {
				panel.transform.Find ("Rewards").GetChild (i).Find ("Reward").GetComponent<Text>().text = DisplayedAmount.GetDisplayedAmount (rewards [i].Money ());
			}
            rewards[i].UpdateAppearance();
		}

		timeToNextRewardText = panel.transform.Find ("Time to collection").GetComponent<TextMeshProUGUI> ();

		Button collectButton = panel.transform.Find ("Collect").GetComponent <Button> ();
		bool isRewardCollectable = Singleton<DailyLogin>.Instance.CanRewardBeCollected ();
		collectButton.interactable = isRewardCollectable;
		collectButton.onClick.AddListener (Singleton<DailyLogin>.Instance.CollectReward);
		collectButtonAnimator = collectButton.GetComponent <Animator> ();
		StartOrStopCollectButtonPulseAnimation (isRewardCollectable);
		
		// Recomputed before the countdown starts, so the first displayed time is current.
		Singleton<DailyLogin>.Instance.UpdateNearestTimeAfterPlayerCanAcceptReward ();
		StartCoroutine (UpdateAppearance ());
	}

	private IEnumerator UpdateAppearance () {
		// Runs until the text object is destroyed, because Unity's null check treats destroyed
		// objects as null.
		while (timeToNextRewardText != null) {
			timeToNextRewardText.text = LocalizationManager.GetTextTranslation ("Czas do odbioru:") + " " +
				DisplayedLeftTime.WithoutSquareBracketsAndWithoutZeros ((float)(Singleton<DailyLogin>.Instance.nearestTimeWhenPlayerCanCollectReward - Player.DateTimeUtcNow ()).TotalSeconds);
			
			yield return new WaitForSeconds (timeBetweenTextRefresh);
		}
	}

	private void StartOrStopMenuPulseAnimation (bool startPulse) {
		menuPulseAnimator.SetBool (pulse, startPulse);
	}

	private void StartOrStopCollectButtonPulseAnimation (bool startPulse) {
		collectButtonAnimator.SetBool (pulse, startPulse);
	}
}
