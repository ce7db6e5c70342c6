/*
 * Runs a quality-control station that scores each subassembly and sends it on. Start loads a
 * worker animation one frame later. StartWork waits for that animation, records the subassembly
 * and begins a timed FinishWork. FinishWork shows the score against the number of stands and may
 * add an achievement. It then waits until parking allows the car to leave, moves it on and
 * restarts the last stand if it can move.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class QualityControlStand : Singleton<QualityControlStand>
{
	public Animator qualityResultAnimator;

	public Text qualityResultText;

	private string workParameter = "work";

	private float workTime = 5f;

	private float waitInterval = 1f;

	private Animator workerAnimator;

	private Subassembly currentSubassembly;

	[DebuggerHidden]
	public IEnumerator StartWork(Subassembly subassembly)
	{
		// StartWork can run before LoadAnimationInNextFrame has created the worker, so it polls
		// every frame until the animator exists.
		while (workerAnimator == null)
		{
			yield return null;
		}
		currentSubassembly = subassembly;
		workerAnimator.SetBool(workParameter, true);
		// Example: 5 seconds at timeScale 1 with a bonus factor of 1 gives 5 seconds, and
		// timeScale 2 halves it.
		StartCoroutine(FinishWork(workTime / OfflineIncomeManager.timeScale * Singleton<Bonuses>.Instance.GetReduceQualityControlTime()));
	}

	private void Start()
	{
		StartCoroutine(LoadAnimationInNextFrame());
	}

	[DebuggerHidden]
	private IEnumerator LoadAnimationInNextFrame()
	{
		yield return null;
		GameObject workerAnimation = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Animations/Quality control worker animation"), base.transform.Find("Quality control worker container"));
		workerAnimator = workerAnimation.GetComponent<Animator>();
	}

	[DebuggerHidden]
	public IEnumerator FinishWork(float delay)
	{
		yield return new WaitForSeconds(delay);
		workerAnimator.SetBool(workParameter, false);
		if (currentSubassembly != null)
		{
			qualityResultAnimator.enabled = true;
			qualityResultAnimator.Play("Quality result", -1, 0f);
			SetQualityResultText(currentSubassembly.idealPoints);
			if (currentSubassembly.idealPoints == Singleton<ProductionController>.Instance.numberOfStands)
			{
				Singleton<Achievements>.Instance.AddAmountToAchievement(1L, AchievementType.IdealCar);
			}
			// Polls once per waitInterval until parking is not upgrading and has a free spot.
			while (CarCantDriveAway())
			{
				yield return new WaitForSeconds(waitInterval);
			}
			currentSubassembly.MoveToNextWaypoint(false);
			currentSubassembly = null;
		}
		// Runs even when no subassembly was held.
		Stand lastStand = Singleton<ProductionController>.Instance.stands[Singleton<ProductionController>.Instance.stands.Count - 1];
		if (lastStand.SubassemblyCanBeMoved())
		{
			lastStand.ContinueWorkOfProductionLine();
		}
	}

	public bool IsEmpty()
	{
		if (currentSubassembly == null)
		{
			return true;
		}
		return false;
	}

	public bool CarCantDriveAway()
	{
		if (Singleton<Parking>.Instance.upgradingInProgress || !Singleton<Parking>.Instance.HasFreeParkingSpots())
		{
			return true;
		}
		return false;
	}

	private void SetQualityResultText(int points)
	{
		// Example: 3 points with 4 stands gives "3/4 75%", and the float cast keeps the division
		// from truncating to zero.
		qualityResultText.text = points + "/" + Singleton<ProductionController>.Instance.numberOfStands + " " + Convert.ToInt32((float)points / Singleton<ProductionController>.Instance.numberOfStands * 100f) + "%";
	}
}
