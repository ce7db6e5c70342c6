/*
 * Keeps the production line of stands and the work shifts in step with game time. Stands register
 * through AddStand, and once the expected count arrives the list is sorted by stand number so that
 * index lookups line up with numbers. UpdateShift maps the hour to one of three shifts and, only
 * when that shift changes, refreshes the top bar, asks each stand and the maintenance person to
 * replace workers, then has human resources reselect who works. Finishing a stand reveals the next
 * hidden one; when none is left, quality control is shown, an era is added and the data is saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProductionController : Singleton<ProductionController>
{
	[HideInInspector]
	public List<Stand> stands = new List<Stand>();
	public ProductionControllerData data;
	[HideInInspector]
	public int numberOfShifts = 2;
	[HideInInspector]
	public int shift;
	[HideInInspector]
	public int normalAccelerationOfGameTime = 4;
	[HideInInspector]
	public int numberOfStands = 5;
	[HideInInspector]
	public bool canShowTutorial;
	public GameObject qualityControl;

	public float upgradeAndBuildFrequency { get; private set; }
	
	private void Start()
	{
		data = Singleton<Player>.Instance.productionControllerData;
		shift = CalculateShift(Singleton<Player>.Instance.dateTime);
		StartCoroutine(ChangeShift(shift, .5f));
		if (data.allStandsWereBuilt)
			qualityControl.SetActive(true);
		upgradeAndBuildFrequency = .1f;
		Singleton<Parking>.Instance.OnStart();
		StartCoroutine(UpdateCanShowTutorial(1));
	}

	IEnumerator UpdateCanShowTutorial(float delay)
	{
		yield return new WaitForSeconds(delay);
		canShowTutorial = true;
	}

	/// <summary>
	/// The shift number and top bar change at once; only the worker replacement waits for the
	/// delay, which is half a second when called from Start.
	/// </summary>
	IEnumerator ChangeShift(int shiftNumber, float delay = 0)
	{
		shift = shiftNumber;
		Singleton<TopBar>.Instance.UpdateShift();
		
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		
		foreach (Stand stand in stands)
		{
			stand.TryToReplaceWorker();
		}
		
		Singleton<MaintenancePerson>.Instance.TryToReplaceWorker();
		Singleton<HumanResources>.Instance.SelectWorkingAndNotWorkingWorkers();
	}

	public void UpdateShift(DateTime time)
	{
		// Each branch skips the shift already running, so repeated calls within one shift start no
		// coroutine.
		if (shift != 0 && CalculateShift(time) == 0)
		{
			StartCoroutine(ChangeShift(0));
		}
		else if (shift != 1 && CalculateShift(time) == 1)
		{
			StartCoroutine(ChangeShift(1));
		}
		else if (shift != 2 && CalculateShift(time) == 2)
		{
			StartCoroutine(ChangeShift(2));
		}
	}

	private int CalculateShift(DateTime time)
	{
		// Hours 6 to 13 give 0 and hours 14 to 21 give 1; hours 22 to 5 fall through to 2, so both
		// 23:30 and 03:00 give 2.
		if (time.Hour >= 6 && time.Hour < 14)
			return 0;
		else if (time.Hour >= 14 && time.Hour < 22)
			return 1;
		return 2;
	}


	public void AddStand(Stand stand)
	{
		stands.Add(stand);
		// Sorting and the material setup run only when the count reaches exactly numberOfStands;
		// until then the list stays in registration order.
		if (stands.Count == numberOfStands)
		{
			this.stands = this.stands.OrderBy(s => s.number).ToList();
			foreach (Stand s in stands)
				s.SetMaterialsRequiredToBuildSubassembly();
		}
	}

	public Stand GetStand(int number)
	{
		foreach (var stand in stands)
		{
			if (stand.number == number)
			{
				return stand;
			}
		}

		return null;
	}

	public Stand GetStand(string name)
	{
		foreach (var stand in stands)
		{
			if (stand.standName == name)
			{
				return stand;
			}
		}

		return null;
	}

	/// <summary>
	/// With stands numbered consecutively from 1 and sorted, index number holds the stand after it:
	/// number 2 gives index 2, which is stand 3; the last stand gets null.
	/// </summary>
	public Stand GetNextStand(int number)
	{
		if (number < stands.Count)
		{
			return stands[number];
		}
		
		return null;
	}
	
	public Stand GetPreviousStand(int number)
	{
		// Index number minus 2 is the stand before: stand 3 gives index 1, stand 2; stand 1 gives
		// -1 and so null.
		if (number - 1 - 1 >= 0)
		{
			return stands[(number - 1) - 1];
		}
		
		return null;
	}

	public void StandWasBuilt()
	{
		data.allStandsWereBuilt = true;
		// Only the first hidden stand in list order is revealed; the flag stays true only when
		// none is hidden.
		for (int i = 0; i < stands.Count; i++)
		{
			if (stands[i].state == StandState.Hidden)
			{
				data.allStandsWereBuilt = false;
				stands[i].ChangeState(StandState.Available);
				break;
			}
		}

		if (data.allStandsWereBuilt)
		{
			qualityControl.SetActive(true);
			Singleton<Congratulations>.Instance.ShowPanel(CongratulationsType.AllStandsBuilt, () => { Singleton<Tutorial>.Instance.TryToShow(TutorialStep.WholeProductionLineWasBuilt, null, 0f); });
			Singleton<Era>.Instance.AddEra();
			Singleton<Player>.Instance.SaveProductionController(data);
		}
	}

	public StandState GetDefaultStandState(int standNumber)
	{
		return standNumber == 1 ? StandState.Available : StandState.Hidden;
	}

	public int GetStandNumber(string name)
	{
		// Returns 0 when no stand has that name; with duplicate names the first match wins.
		if (!stands.Any(s => s.standName == name))
		{
			return 0;
		}
		
		return stands.First(s => s.standName == name).number;
	}

	public int NumberOfMaterialsRequiredToStartProduction()
	{
		// Reads index 0, so the list must not be empty.
		return stands[0].materialsRequiredToBuildSubassembly;
	}

	public Stand GetStandWhichRequiresRepair()
	{
		for (int i = 0; i < stands.Count; i++)
		{
			if (stands[i].StandWillSoonRequireMaintenance())
			{
				return stands[i];
			}
		}

		return null;
	}

	public bool SubassemblyCanBeMoved(Stand stand)
	{
		// Movable once a subassembly exists and the taps have reached or passed the number needed.
		return stand.subassembly != null && (stand.productionTaps < stand.productionTapsNeeded) == false;
	}

	public void UpdateQuickButtonsForAllStands()
	{
		foreach (Stand stand in stands)
		{
			stand.appearance.UpdateQuickButtons();
		}
	}
}
