/*
 * Runs one station of a production line: timed building and upgrading, tap-driven work on the
 * subassembly it holds, a worker that taps on its own, and wear that ends in breakdown and repair.
 * Its persistent state lives in the StandData `data` that Start fetches from Player, and most
 * changes are written back through SaveStand. A subassembly enters through SubassemblyArrived, and
 * player or worker taps fill productionTaps. When the taps are done, ProductionWasCompleted and
 * ContinueWorkOfProductionLine roll for a perfect result, free the stand and pull the next piece
 * through NextSubassembly. Every property reads `data`, so Start must run before any of them is
 * used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.Production_line.OfflineIncome;

public class Stand : MonoBehaviour
{
	/// <summary>
	/// One-based position on the line. It is the key for saved data, storehouse materials and
	/// neighbour lookups; IsFirstStand compares it with 1 and IsFinalStand with numberOfStands.
	/// </summary>
	public int number;
	[HideInInspector]
	public int maxLevel = 24;
	public string					standName;
	public string					description;
	public float					buildingTimeInSeconds;
	public int						buildingPrice;
	public int						durabilityMinAddedAfterUpgrade;
    public int                      clicksToRepair;
	public int						accuracyAddedAfterUpgrade;
	[HideInInspector]
	public float					addedDurability = 1.3f;
	public StandAppearance			appearance;

	/// <summary>
	/// Kept outside `data`, so repair progress is not saved and restarts at zero on reload.
	/// </summary>
	private int						repairClicks = 0;

	[HideInInspector]
	public StandData				data;
	[HideInInspector]
	public Subassembly				subassembly;
	[HideInInspector]
	public int						materialsRequiredToBuildSubassembly;
	[HideInInspector]
	public Worker					worker;

	[HideInInspector]
	public int						durablityMinMaximumValue;

	public static readonly int startDurabilityMin = 15;
	/// <summary>
	/// These two flags make each TryToAddOfflineTime coroutine add its seconds at most once per
	/// instance.
	/// </summary>
	private bool offlineBuildingTimeAdded = false;
	private bool offlineUpgradingTimeAdded = false;

	[HideInInspector]
	public int						skipCrystalsMaxPrice;
	[HideInInspector]
	public PayButton				payButton;
	[HideInInspector]
	public long						upgradingPrice;

	/// <summary>
	/// Seconds between worker taps. It stays 3 until SetTimeOfFinishingSingleWork replaces it with
	/// the HumanResources value for the current worker.
	/// </summary>
	private float oneClickPortion = 3f;
	/// <summary>
	/// Handle to the running WorkOfWorker loop, so a restart can stop the old loop first and avoid
	/// double tapping.
	/// </summary>
	private Coroutine workOfWorker;

	void Start()
	{
		// Must come first: every property and coroutine below reads `data`.
		data = Singleton<Player>.Instance.GetStandData(number);

		Singleton<ProductionController>.Instance.AddStand(this);

		// Resumes a build or upgrade saved as in progress, 0.1 s after startup.
		StartCoroutine(StartBuildingOrUpgrade(0.1f));
							 
		// Example: with durabilityMinAddedAfterUpgrade 5 and maxLevel 24, 15 + 23 * 5 = 130.
		durablityMinMaximumValue = startDurabilityMin + (maxLevel - 1) * durabilityMinAddedAfterUpgrade;

		// UpdateState does not loop, so these two calls re-check the state once at 0.25 s and once
		// more at 4 s.
		StartCoroutine(UpdateState(0.25f));
		
		StartCoroutine(UpdateState(4f));

	}

	IEnumerator StartBuildingOrUpgrade(float delay)
	{
		yield return new WaitForSeconds(delay);
		if (buildingInProgress)
		{
			ContinueBuilding();
		}
		else if (upgradingInProgress)
		{
			ContinueUpgrading();
		}
	}

	public IEnumerator UpdateState(float delay)
	{
		yield return new WaitForSeconds(delay);

		// Repairs two inconsistent states: Production with no subassembly, or Broken while
		// unitsProduced is below durabilityMax (for example after an upgrade raised durablityMin).
		// Either is reset to Ready or NoMaterials, and the next piece is requested.
		if ((subassembly == null && state == StandState.Production) || (data.state == StandState.Broken && unitsProduced < durabilityMax))
		{
			data.state = Singleton<Storehouse>.Instance.IsThereEnoughMaterials(number) ? StandState.Ready : StandState.NoMaterials;
			NextSubassembly();
			appearance.VisualizeState(true);
		}

		// A built stand that is idle, not broken, and lacks materials is marked NoMaterials.
		if (WasBuilt() && state != StandState.Broken && state != StandState.Production && !Singleton<Storehouse>.Instance.IsThereEnoughMaterials(number))
		{
			data.state = StandState.NoMaterials;
			appearance.VisualizeState(true);
		}

		if (subassembly == null)
		{
			appearance.HideProgressbar();
			TryToFinishWorkOfWorker();
		}
		Singleton<Player>.Instance.SaveStand(number, data);
	}

	/// <summary>
	/// After an optional delay, credits time spent offline to a running build. UpdateBuilding's
	/// next tick sees the larger total and may finish the build at once.
	/// </summary>
	public IEnumerator TryToAddOfflineTimeForBuilding(float delay, int offlineSeconds)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (buildingInProgress && !offlineBuildingTimeAdded)
		{
			data.buildingTimePassed += offlineSeconds;
			offlineBuildingTimeAdded = true;
		}
	}

	public IEnumerator TryToAddOfflineTimeForUpgrading(float delay, int offlineSeconds)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (upgradingInProgress && !offlineUpgradingTimeAdded)
		{
			data.upgradingTimePassed += offlineSeconds;
			offlineUpgradingTimeAdded = true;
		}
	}

	/// <summary>
	/// A worker with zero energy makes each tap wait five times as long.
	/// </summary>
	private float EnergyMultiplier()
	{
		float multiplier = 5f;

		if (worker.energy != 0)
		{
			multiplier = 1f;
		}
		return multiplier;
	}

	/// <summary>
	/// When the worker's SpeedAtOneShift perk matches the current shift, the wait shrinks: percent
	/// 20 gives (100 - 20) / 100 = 0.8 of the normal time.
	/// </summary>
	private float PerkSpeedAtOneShiftMultiplier()
	{
		if (worker.perk == Perks.SpeedAtOneShift && worker.perkSpeedAtOneShift.shift == Singleton<ProductionController>.Instance.shift)
		{
			return (100f - worker.perkSpeedAtOneShift.percent) / 100f;
		}
		return 1f;
	}

	public void SetTimeOfFinishingSingleWork()
	{
		oneClickPortion = Singleton<HumanResources>.Instance.GetTimeOfFinishingSingleWork(worker);
	}

	/// <summary>
	/// Drops the current worker and seats whoever HumanResources gives for this shift. A trainee
	/// gets the learning animation, since TryToStartWorkOfWorker skips trainees.
	/// </summary>
	public void TryToReplaceWorker()
	{
		NoWorker();
		TryToAssignWorker();
		TryToStartWorkOfWorker();
        if (worker != null && worker.trains)
        {
            StartCoroutine(appearance.workerAnimation.StartLearningAnimation());
        }
	}

	/// <summary>
	/// Takes a subassembly onto the stand. With saved progress on a piece not in ToBuild, the old
	/// tap count is restored, and the piece may finish at once. Otherwise taps restart at zero. The
	/// completion check uses the productionTapsNeeded value stored from before, because the new
	/// requirement is only written afterwards. The `productionTaps &gt; 0` guard keeps 0 of 0 from
	/// counting as done.
	/// </summary>
	public void SubassemblyArrived(Subassembly subassemblyArg, bool hasProgressSaved)
	{
		if(worker != null)
		{
			SetTimeOfFinishingSingleWork();
		}
		bool isTheWholeProductionCompleted = false;
		subassembly = subassemblyArg;
		
		if (hasProgressSaved && subassemblyArg.state != SubassemblyState.ToBuild)
		{
            appearance.progressbar.SetValue((float) productionTaps / productionTapsNeeded * 100f);

			isTheWholeProductionCompleted = (productionTaps >= productionTapsNeeded && productionTaps > 0);

			if (isTheWholeProductionCompleted)
			{
				ProductionWasCompleted(false);
			}
		}
		else
		{
			data.productionTaps = 0;
		}

		// The tap requirement is recomputed from the new subassembly after the restore check.
		data.productionTapsNeeded = subassemblyArg.GetTapsNeeded();

		//test
		if (Singleton<Testing>.Instance != null && Singleton<Testing>.Instance.singleTap)
		{
			data.productionTapsNeeded = 1;
		}
		
		if(!isTheWholeProductionCompleted)
		{
			appearance.ShowProgressbar();
			ChangeState(StandState.Production);
		}

		// The subassembly's data records that materials were taken, so a restored piece is not
		// charged twice; ContinueWorkOfProductionLine clears the flag on hand-off.
		if (!subassemblyArg.data.materialsWereSubtracted)
		{
			Singleton<Storehouse>.Instance.SubstractRawMaterialsFromStand(number, materialsRequiredToBuildSubassembly);
			subassemblyArg.data.OnMaterialsWereSubtracted();
		}

		TryToStartWorkOfWorker();

		// The tap tutorial appears only for a fresh piece with no worker to tap it.
		bool isWorkerAbsent = worker == null;
		bool isCarWithoutProgress = !hasProgressSaved;
        if (isWorkerAbsent && isCarWithoutProgress)
        {
            Singleton<Tutorial>.Instance.TryToShow(TutorialStep.RawMaterialAtStand, () =>
            {
                StartCoroutine(Singleton<Tutorial>.Instance.ShowStandWorkAnimation(appearance));
            });
        }
	}

	#region  Building/Upgrading

	[HideInInspector]
	public int level
	{
		get
		{
			return data.level;
		}
	}

	[HideInInspector]
	public bool upgradingInProgress
	{
		get
		{
			return data.upgradingInProgress;
		}
	}

	[HideInInspector]
	public bool buildingInProgress
	{
		get
		{
			return data.buildingInProgress;
		}
	}

	[HideInInspector]
	public float finalBuildingTimeInSeconds
	{
		get
		{
			return data.finalBuildingTimeInSeconds;
		}
	}

	[HideInInspector]
	public float buildingTimePassed
	{
		get
		{
			return data.buildingTimePassed;
		}
	}

	[HideInInspector]
	public float upgradingTimeInSeconds
	{
		get
		{
			return data.upgradingTimeInSeconds;
		}
	}

	[HideInInspector]
	public float upgradingTimePassed
	{
		get
		{
			return data.upgradingTimePassed;
		}
	}

	public bool IsAtMaxLevel()
	{
		return level >= maxLevel - 1;
	}

	/// <summary>
	/// Any state other than Hidden, Available or Building counts as built, including Upgrading and
	/// Broken.
	/// </summary>
	public bool WasBuilt()
	{
		return state != StandState.Hidden && state != StandState.Available && state != StandState.Building;
	}

	/// <summary>
	/// Sets the flag before starting the coroutines, because UpdateBuilding loops only while
	/// buildingInProgress is true. It charges buildingPrice without checking the balance itself.
	/// </summary>
	public void StartBuilding()
	{
		ChangeState(StandState.Building);
		data.buildingInProgress = true;
		StartCoroutine(appearance.UpdateBuildingUI());
		StartCoroutine(UpdateBuilding());
		Player.SubtractMoney(buildingPrice);
		Singleton<Sounds>.Instance.PlaySound(SoundName.BuildingOrUpgradingStarted);
	}

	/// <summary>
	/// Unlike ContinueUpgrading, this resets elapsed time and looks up the duration for the next
	/// level (level + 1).
	/// </summary>
	public void StartUpgrading()
	{
		ChangeState(StandState.Upgrading);
		data.upgradingTimePassed = 0f;
		data.upgradingTimeInSeconds = Singleton<UpgradeTimeAndPrice>.Instance.GetStandUpgradeTime(level + 1);
		data.upgradingInProgress = true;
		StartCoroutine(UpdateUpgrading());
		StartCoroutine(appearance.UpdateUpgradingUI());
		Player.SubtractMoney(upgradingPrice);
		Singleton<Sounds>.Instance.PlaySound(SoundName.BuildingOrUpgradingStarted);
	}

	/// <summary>
	/// A finished stand starts in NoMaterials. The tutorial step depends on which of the first
	/// three stands was built.
	/// </summary>
	public void BuildingCompleted()
	{
		data.buildingInProgress = false;
		StartCoroutine(appearance.DestroyTimerContainer());
		Destroy(appearance.buildingAndUpgradingAnimationContainer);
		appearance.buildingAndUpgradingAnimationContainer = null;
		ChangeState(StandState.NoMaterials);
		Singleton<ProductionController>.Instance.StandWasBuilt();
		Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.RawMaterials);
        if (IsFirstStand())
        {
            Singleton<Tutorial>.Instance.TryToShow(TutorialStep.BuildingOfStand1);
        }
        else if (number == 2)
        {
            Singleton<Tutorial>.Instance.TryToShow(TutorialStep.BuildingOfStand2, () => { Singleton<Menu>.Instance.ShowLeftPanel(); });
        }
        else if (number == 3)
        {
            Singleton<Tutorial>.Instance.TryToShow(TutorialStep.BuildingOfStand3, () => { Singleton<Menu>.Instance.ShowLeftPanel(); });
        }
		Singleton<Achievements>.Instance.AddAmountToAchievement(1, AchievementType.ProductionLine);
		Singleton<Sounds>.Instance.PlaySound(SoundName.BuildingOrUpgradingFinished);
	}

	/// <summary>
	/// Accuracy and durablityMin rise before the level increments. If a subassembly is waiting, the
	/// stand goes back to Production. The Stand achievement gets the highest level on the line plus
	/// one: a top level of 3 reports 4.
	/// </summary>
	public void UpgradingCompleted()
	{
        data.accuracy += accuracyAddedAfterUpgrade;
		data.durablityMin += durabilityMinAddedAfterUpgrade;

		data.upgradingInProgress = false;
		StartCoroutine(appearance.DestroyTimerContainer());
		Destroy(appearance.buildingAndUpgradingAnimationContainer);
		appearance.buildingAndUpgradingAnimationContainer = null;
		data.level += 1;
		ChangeState((subassembly == null) ? StandState.Ready : StandState.Production);
		Singleton<Era>.Instance.TryToAddEra();
		appearance.UpdateAppearance();
		if (state != StandState.Production)
		{
			NextSubassembly();
		}
		Singleton<Achievements>.Instance.SetAmountForAchievement(Singleton<ProductionController>.Instance.stands.Max(stand => stand.level) + 1, AchievementType.Stand);
		Singleton<Sounds>.Instance.PlaySound(SoundName.BuildingOrUpgradingFinished);
    }

	/// <summary>
	/// Each tick adds upgradeAndBuildFrequency seconds, then waits that long. BuildingCompleted
	/// clears buildingInProgress, so the loop saves once more and exits.
	/// </summary>
	IEnumerator UpdateBuilding()
	{
		while (buildingInProgress)
		{
			data.buildingTimePassed += Singleton<ProductionController>.Instance.upgradeAndBuildFrequency;
			if (buildingTimePassed >= finalBuildingTimeInSeconds)
			{
				BuildingCompleted();
			}
			Singleton<Player>.Instance.SaveStand(number, data);
			yield return new WaitForSeconds(Singleton<ProductionController>.Instance.upgradeAndBuildFrequency);
		}
	}

	/// <summary>
	/// Resumes from the saved elapsed time rather than from zero.
	/// </summary>
	public void ContinueBuilding()
	{
		StartCoroutine(appearance.UpdateBuildingUI());
		StartCoroutine(UpdateBuilding());
	}

	IEnumerator UpdateUpgrading()
	{
		while (upgradingInProgress)
		{
			data.upgradingTimePassed += Singleton<ProductionController>.Instance.upgradeAndBuildFrequency;
			if (upgradingTimePassed >= upgradingTimeInSeconds)
			{
				UpgradingCompleted();
			}
			Singleton<Player>.Instance.SaveStand(number, data);
			yield return new WaitForSeconds(Singleton<ProductionController>.Instance.upgradeAndBuildFrequency);
		}
	}

	public void ContinueUpgrading()
	{
		StartCoroutine(UpdateUpgrading());
		StartCoroutine(appearance.UpdateUpgradingUI());
	}

	/// <summary>
	/// Makes elapsed time equal the total. The build or upgrade finishes on the coroutine's next
	/// tick, not here, and payButton.price crystals are charged.
	/// </summary>
	public void SkipUpgradeTime()
	{
		if (buildingInProgress)
		{
			data.buildingTimePassed = finalBuildingTimeInSeconds;
			appearance.UpdateBuildingTimeLeft();
		}
		else if (upgradingInProgress)
		{
			data.upgradingTimePassed = upgradingTimeInSeconds;
			appearance.UpdateUpgradingTimeLeft();
		}
		Player.SubtractCrystals(payButton.price);
	}

	/// <summary>
	/// Adds 45% of the total time, capped at the total. With a 100 s upgrade and 70 s passed, 70 +
	/// 45 = 115 is clamped to 100.
	/// </summary>
	public void ReduceUpgradeTime()
	{
		float multiplier = 0.45f;

		if (buildingInProgress)
		{
			data.buildingTimePassed += multiplier * finalBuildingTimeInSeconds;
			if (data.buildingTimePassed > finalBuildingTimeInSeconds)
			{
				data.buildingTimePassed = finalBuildingTimeInSeconds;
			}
			appearance.UpdateBuildingTimeLeft();
		}
		else if (upgradingInProgress)
		{
			data.upgradingTimePassed += multiplier * upgradingTimeInSeconds;
			if (data.upgradingTimePassed > upgradingTimeInSeconds)
			{
				data.upgradingTimePassed = upgradingTimeInSeconds;
			}
			appearance.UpdateUpgradingTimeLeft();
		}
	}

	public float BuildingTimeLeft()
	{
		return finalBuildingTimeInSeconds - buildingTimePassed;
	}

	public float UpgradingTimeLeft()
	{
		return upgradingTimeInSeconds - upgradingTimePassed;
	}

	#endregion

	public void TapByPlayer()
	{
		Tap(false);
		Singleton<Achievements>.Instance.AddAmountToAchievement(1, AchievementType.Tap);
	}

	/// <summary>
	/// Ignored unless the stand is in Production, holds a subassembly and still needs taps. Worker
	/// taps add exactly 1.
	/// </summary>
	public void Tap(bool isTimedProduction)
	{
		if (state != StandState.Production || subassembly == null || productionTaps >= productionTapsNeeded)
		{
			return;
		}

		data.productionTaps += 1;

		if (!isTimedProduction)
		{
			// A player tap adds 1 + round(power * (factor + 1)) + round(factor). Tapping power 2
			// and factor 1 give 1 + 4 + 1 = 6 taps; the total may overshoot the requirement.
			data.productionTaps += System.Convert.ToInt32(Singleton<Bonuses>.Instance.GetPlayersTapingPower() 
				* (Singleton<PowerupsController>.Instance.GetHigherTapPowerFactor() + 1f));

			data.productionTaps += System.Convert.ToInt32(Singleton<PowerupsController>.Instance.GetHigherTapPowerFactor());

			appearance.progressbar.StartAnimation();
			Singleton<Tutorial>.Instance.TryToHide(TutorialStep.RawMaterialAtStand);
		}

		appearance.progressbar.SetValue((float) productionTaps / productionTapsNeeded * 100f);

		// Worker taps also pass true here, so the false path of ProductionWasCompleted is reached
		// only from SubassemblyArrived when saved progress is restored.
		if (productionTaps >= productionTapsNeeded)
		{
			ProductionWasCompleted(true);
		}
		Singleton<Player>.Instance.SaveStand(number, data);
	}

	/// <summary>
	/// Finishes work on the current piece. For a restored piece (isManual false), unitsProduced is
	/// not counted again and the hand-off waits (numberOfStands - number) / 10 s. With 5 stands,
	/// stand 2 waits 0.3 s and stand 5 none, so downstream stands hand off first.
	/// </summary>
	private void ProductionWasCompleted(bool isManual)
	{
		appearance.HideProgressbar();
		if (isManual)
		{
			data.unitsProduced += 1;
		}
		// The piece records the number of the last stand that worked on it.
		subassembly.data.upgradeLevel = number;

		subassembly.UpdateAppearanceFullUpgrade();

		bool isFirstOfTwoUpgrading = !isManual;
		if (isFirstOfTwoUpgrading)
		{
			StartCoroutine(ContinueWorkOfProductionLine(((float)Singleton<ProductionController>.Instance.numberOfStands - number) / 10f));
		}
		else
		{
			ContinueWorkOfProductionLine();
		}

		appearance.SetRepairButtonActive();
		// The maintenance person is sent once unitsProduced reaches durablityMin; the stand breaks
		// only at durabilityMax.
		if (StandWillSoonRequireMaintenance())
		{
			Singleton<MaintenancePerson>.Instance.TryToMoveToStand(this);
		}

		TryToFinishWorkOfWorker();
		Singleton<Player>.Instance.SaveSubassemblies(Singleton<Subassemblies>.Instance.data);

		StartCoroutine(TryToShowTutorial());
	}

	/// <summary>
	/// Waits one frame before checking whether tutorials may be shown.
	/// </summary>
	IEnumerator TryToShowTutorial()
	{
		yield return null;

        if (!Singleton<ProductionController>.Instance.canShowTutorial)
		{
			yield break;
		}

		Singleton<Tutorial>.Instance.TryToShow(TutorialStep.StandFinishedProduction);

		if (IsFinalStand())
		{
			Singleton<Tutorial>.Instance.TryToShow(TutorialStep.CarWasProduced, () => { Singleton<Tutorial>.Instance.ShowParkingFlashAnimation(); }, 5f);
		}
	}

    /// <summary>
    /// The first stand starts a new subassembly when it holds none and first materials exist. Any
    /// stand with enough materials asks its predecessor to pass along a finished piece.
    /// </summary>
    private void NextSubassembly()
    {
        bool isFirstStandWithoutSubassembly = IsFirstStand() && Singleton<Storehouse>.Instance.FirstMaterialsAreAvailable() && subassembly == null;
        if (isFirstStandWithoutSubassembly)
        {
            StartCoroutine(Singleton<Subassemblies>.Instance.CreateNewSubassembly(0f));
        }

        if (!Singleton<Storehouse>.Instance.IsThereEnoughMaterials(number))
        {
            ChangeState(StandState.NoMaterials);
        }
        else
        {
            Stand previousStand = Singleton<ProductionController>.Instance.GetPreviousStand(number);

            bool isStandWithoutSubassembly = !IsFirstStand() && previousStand != null && Singleton<ProductionController>.Instance.SubassemblyCanBeMoved(previousStand);
            if (isStandWithoutSubassembly)
            {
                previousStand.ContinueWorkOfProductionLine();
            }
        }
    }

	IEnumerator ContinueWorkOfProductionLine(float delay)
	{
		yield return new WaitForSeconds(delay);
		ContinueWorkOfProductionLine();
	}

	/// <summary>
	/// Hands the finished piece onward. It returns early if there is none, or if the next stand is
	/// busy (not Ready, Available or NoMaterials).
	/// </summary>
	public void ContinueWorkOfProductionLine()
	{
		Stand nextStand = Singleton<ProductionController>.Instance.GetNextStand(number);
		bool isLastSubassembly = subassembly == null;
		bool isNextStandHidden = nextStand != null && nextStand.state != StandState.Ready && nextStand.state != StandState.Available && nextStand.state != StandState.NoMaterials;
		if (isLastSubassembly || isNextStandHidden)
		{
			return;
		}

		int additionalWorkerAccuracy = (worker == null)? 0: worker.characteristics.accuracy;
		// Random.Range on ints returns 0 to 99, so a total accuracy of 30 succeeds on rolls 0 to
		// 30, a 31% chance.
		bool perfectUpgrading = (GetAccuracy() + additionalWorkerAccuracy) >= Random.Range(0, 100);

		int materialPrice = Singleton<Storehouse>.Instance.GetPriceForBuyingMaterials(
			number, materialsRequiredToBuildSubassembly, false);

		// The subassembly's own result decides whether this stand is freed.
		bool upgradingIsCompleted = subassembly.UpgradeCompleted(perfectUpgrading, materialPrice);

		if (perfectUpgrading)
		{
			StartCoroutine(appearance.PlayPerfectSubassemblyAnimation());
		}

		if (upgradingIsCompleted)
		{
			// Recomputed from the car now upstream before the subassembly reference is dropped.
			SetMaterialsRequiredToBuildSubassembly();
			subassembly.data.materialsWereSubtracted = false;
			subassembly = null;
			ChangeState(StandState.Ready);
			// Reaching durabilityMax breaks the stand instead of requesting more work.
			if (unitsProduced >= durabilityMax)
			{
				ChangeState(StandState.Broken);
			}
			else
			{
				NextSubassembly();
			}
			if (nextStand != null && nextStand.state != StandState.Available && nextStand.state != StandState.NoMaterials)
			{
				nextStand.ChangeState(StandState.Production);
			}
		}
	}

	public int GetAccuracy()
	{
		// Stand accuracy plus bonus and company-upgrade addends. ContinueWorkOfProductionLine adds
		// the worker's accuracy separately.
		return accuracy + Singleton<Bonuses>.Instance.GetAddedWorkStationQuality() + Singleton<CompanyUpgrades>.Instance.GetUpgradeAddend(CompanyUpgradeType.HigherStandAccuracy);
	}

	public void SetFinalBuildingTimeInSeconds()
	{
		// Base build time scaled by the bonus factor and stored so it survives reloads.
		data.finalBuildingTimeInSeconds = buildingTimeInSeconds * Singleton<Bonuses>.Instance.GetReduceConstrucionTime();
	}

	/// <summary>
	/// Finds the car whose resource this stand needs: walks `stands` from index number - 1 down to
	/// 1 and takes the first held subassembly's car, or else the car in manufacture. Stand 1 uses
	/// FirstResource and so on; any stand above 4 uses FifthResource.
	/// </summary>
	public void SetMaterialsRequiredToBuildSubassembly()
	{
		int standId = number - 1;
		CarInformation previousStandCar = null;
		while (standId > 0)
		{
			if (Singleton<ProductionController>.Instance.stands[standId].subassembly != null)
			{
				previousStandCar = Singleton<ProductionController>.Instance.stands[standId].subassembly.carInformation;
				break;
			}
			standId -= 1;
		}
		if (previousStandCar == null)
		{
			previousStandCar = Singleton<Production>.Instance.currentlyManufacturedCar;
		}

		if (number == 1)
		{
			materialsRequiredToBuildSubassembly = previousStandCar.features[CarParams.FirstResource];
		}
		else if (number == 2)
		{
			materialsRequiredToBuildSubassembly = previousStandCar.features[CarParams.SecondResource];
		}
		else if (number == 3)
		{
			materialsRequiredToBuildSubassembly = previousStandCar.features[CarParams.ThirdResource];
		}
		else if (number == 4)
		{
			materialsRequiredToBuildSubassembly = previousStandCar.features[CarParams.FourthResource];
		}
		else
		{
			materialsRequiredToBuildSubassembly = previousStandCar.features[CarParams.FifthResource];
		}
	}

	public void TryToAssignWorker()
	{
		Worker	shiftWorker = Singleton<HumanResources>.Instance.GetWorker(this, Singleton<ProductionController>.Instance.shift);
		if(shiftWorker != null)
		{
			AssignWorker(shiftWorker);
		}
	}
	/// <summary>
	/// Trainees never tap. Any earlier WorkOfWorker loop is stopped before a new one starts.
	/// </summary>
	public void TryToStartWorkOfWorker()
	{
		if (worker != null && !worker.trains && IsSubassemblyAtStand())
        {
            appearance.workerAnimation.StartWorkingAnimation();
			if (workOfWorker != null)
			{
				StopCoroutine(workOfWorker);
			}
			workOfWorker = StartCoroutine(WorkOfWorker());
        }
	}

	public bool IsSubassemblyAtStand()
	{
		return subassembly != null;
	}

	public void AssignWorker(Worker newWorker)
	{
		worker = newWorker;
        appearance.workerAnimation.ShowWorker();
		SetTimeOfFinishingSingleWork();
		TryToStartWorkOfWorker();
	}

	void TryToFinishWorkOfWorker()
	{
		if (worker != null && !worker.trains)
		{
            appearance.workerAnimation.StopWorkingAnimation();
		}
	}

	public void NoWorker()
	{
		worker = null;
        appearance.workerAnimation.HideWorker();
	}

	/// <summary>
	/// Worker auto-tap loop. Wait per tap = oneClickPortion * energy factor * perk factor: 3 s with
	/// zero energy and a 20% perk gives 3 * 5 * 0.8 = 12 s.
	/// </summary>
	IEnumerator WorkOfWorker()
	{
		while (productionTaps < productionTapsNeeded && worker != null && !worker.trains)
		{
			float timeToWait = oneClickPortion * EnergyMultiplier() * PerkSpeedAtOneShiftMultiplier();
			// With the speed-up on, it waits once for all remaining taps (10 taps at 3 s is one 30
			// s wait) and then taps them all.
			if (Singleton<OfflineIncomeManager>.Instance.isSpeedUpOn())
			{
				int remainingtap = productionTapsNeeded - productionTaps;
				float multipleWaitTime = remainingtap * timeToWait;
				yield return new WaitForSeconds(multipleWaitTime);
				if (worker != null && !worker.trains)
				{
					// The state and subassembly checks stop the burst if the stand leaves
					// Production, since Tap would otherwise return without adding taps and the
					// loop would never end.
					while (productionTaps < productionTapsNeeded && state == StandState.Production && subassembly != null)
					{
						Tap(true);
					}
				}
			}
			else
			{
				yield return new WaitForSeconds(timeToWait);
				if (worker != null && !worker.trains)
				{
					Tap(true);
				}
			}
		}
		TryToFinishWorkOfWorker();
	}

	bool IsFinalStand()
	{
		return number == Singleton<ProductionController>.Instance.numberOfStands;
	}

	public bool IsFirstStand()
	{
		return number == 1;
	}

	public StandState state
	{
		get
		{
			return data.state;
		}
	}

	/// <summary>
	/// Every state change is shown and saved immediately.
	/// </summary>
	public void ChangeState(StandState newState)
	{
		data.state = newState;
		appearance.VisualizeState(true);
		Singleton<Player>.Instance.SaveStand(number, data);
	}
 	
	public bool SubassemblyCanBeMoved()
	{
		// True once the held piece has all its taps.
		return (subassembly != null && (productionTaps >= productionTapsNeeded));
	}

	[HideInInspector]
	public int productionTapsNeeded
	{
		get
		{
			return data.productionTapsNeeded;
		}
	}

	[HideInInspector]
	public int productionTaps
	{
		get
		{
			return data.productionTaps;
		}
	}

	[HideInInspector]
	public int unitsProduced
	{
		get
		{
			return data.unitsProduced;
		}
	}

	[HideInInspector]
	public int accuracy
	{
		get
		{
			return data.accuracy;
		}
	}

	[HideInInspector]
	public int durablityMin
	{
		get
		{
			return data.durablityMin;
		}
	}

	/// <summary>
	/// Shared formula, also usable for durability values other than the current one.
	/// </summary>
	public int DurabilityMax(int value)
	{
		return Mathf.RoundToInt((float)value * addedDurability);
	}

	public int durabilityMax
	{
		get
		{
			return DurabilityMax(durablityMin);
		}
	}

	public bool StandWillSoonRequireMaintenance()
	{
		return unitsProduced >= durablityMin;
	}

	/// <summary>
	/// Remaining clicks for the repair button, counted in memory only.
	/// </summary>
	public int RepairClicksRequired()
	{
		return clicksToRepair - repairClicks;
	}

	public void Repair()
	{
		repairClicks += 1;

		// Exact equality: completion fires on the clicksToRepair-th click, and the counter resets
		// there.
		if (repairClicks == clicksToRepair)
		{
			RepairCompleted();
		}
		Singleton<Tutorial>.Instance.TryToHide(TutorialStep.RepairOfStand);
	}

	/// <summary>
	/// Clears wear and repair progress. The stand goes to Production if it still holds a
	/// subassembly; otherwise it goes to Ready or NoMaterials and asks for the next piece.
	/// </summary>
	public void RepairCompleted()
	{
		data.unitsProduced = 0;
		repairClicks = 0;
		appearance.repairButton.SetActive(false);
		data.state = (Singleton<Storehouse>.Instance.IsThereEnoughMaterials(number) ? StandState.Ready : StandState.NoMaterials);
		if (subassembly != null)
		{
			data.state = StandState.Production;
		}
		Singleton<Player>.Instance.SaveStand(number, data);
		if (state != StandState.Production)
		{
			NextSubassembly();
		}
	}
}
