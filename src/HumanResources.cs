/*
 * Manages the factory's workers and keeps their records in the player's HumanResourcesData, saved
 * through Player.SaveHumanResources. Candidates are generated for each stand name and shift, plus
 * the maintenance person, and are regenerated once the stored offer time passes. Employing moves a
 * worker from the not-employed list to the employed list and asks the stand or the maintenance
 * person to take him. A loop started in Start pays wages and grants trainings by the player's game
 * clock. Update drains or restores energy every frame and ends trainings by real UTC time.
 * workingWorkers caches the current shift's workers and is rebuilt by
 * SelectWorkingAndNotWorkingWorkers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Production_line.OfflineIncome;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

public class HumanResources : Singleton<HumanResources>
{
	/// <summary>
	/// Stand name under which the maintenance person is stored as a worker; StandWasBuilt maps it
	/// to the last stand.
	/// </summary>
	private const string maintenancePerson = "Konserwator";
	/// <summary>
	/// A resting worker regains 1/3600 energy per second, so he goes from 0 to full in an hour.
	/// </summary>
	private const float restTimeInSeconds = 3600f;
	private const float workersUpdateFrequency = 5f;
	/// <summary>
	/// Indexed by the Perks value, so its order and length must match that enum; NewWorker draws
	/// perks from 0 to its length minus one.
	/// </summary>
	private static readonly string[] perkNames = { "Szybki", "Szybszy na zmianie", "Wytrzymały", "Dokładny", "Lojalny", "Wybitny", "Emeryt" };
	private static readonly string[] firstNames = { "Jan", "Piotr", "Adam", "Marek", "Tomasz", "Anna", "Ewa", "Maria" };
	private static readonly string[] lastNames = { "Nowak", "Wójcik", "Kowalczyk", "Mazur", "Krawczyk", "Kaczmarek", "Zając", "Król" };

	/// <summary>
	/// Shift shown in the workers panels; Show and SelectShift set it, and the recruitment lookups
	/// and ReplaceSelectedCandidates read it.
	/// </summary>
	[HideInInspector]
	public int selectedShift;
	[HideInInspector]
	public string selectedStandName;
	[HideInInspector]
	public float updateUIFrequency = 1f;
	[HideInInspector]
	public int replaceWorkersPriceInCrystals = 5;
	[HideInInspector]
	public int hiringWorkerPriceInCrystals = 10;

	/// <summary>
	/// Current-shift workers as of the last SelectWorkingAndNotWorkingWorkers call; Update lets
	/// everyone not in this list regain energy.
	/// </summary>
	private List<Worker> workingWorkers = new List<Worker>();
	/// <summary>
	/// Game time of an offline payment; PayToWorkers pushes every salary date forward by the time
	/// elapsed since then, then clears it.
	/// </summary>
	private DateTime? timeAwayPaidFrom;

	protected HumanResources() {}

	/// <summary>
	/// Creates the data on the player the first time, so callers never see null, and changes made
	/// through it land in the player's own field.
	/// </summary>
	public static HumanResourcesData data
	{
		get
		{
			Player player = Singleton<Player>.Instance;
			return player.humanResourcesData ?? (player.humanResourcesData = new HumanResourcesData());
		}
	}

	public static void Save()
	{
		Player.SaveHumanResources();
	}

	private void Start()
	{
		StartCoroutine(UpdateWorkers());
	}

	/// <summary>
	/// Each pass starts both coroutines with zero delay, and each one yields before doing its work,
	/// so their changes come after this Save; the training grant is saved only on the next pass.
	/// </summary>
	private IEnumerator UpdateWorkers()
	{
		while (true)
		{
			yield return new WaitForSeconds(workersUpdateFrequency);
			StartCoroutine(PayToWorkers(0));
			StartCoroutine(AddAvailableTrainingToWorkers(0f));
			Save();
		}
	}

	// Energy runs down while the worker works at his stand and comes back while his shift rests; trainings end.
	private void Update()
	{
		foreach (Worker worker in data.employedWorkers)
		{
			// Training ends by real UTC time, while wages and training grants follow the player's
			// game clock.
			if (worker.trains && DateTime.UtcNow >= worker.trainingInformation.endDate)
			{
				FinishTraining(worker);
			}
			Stand stand = Singleton<ProductionController>.Instance.GetStand(worker.workInformation.standName);
			// Off-shift workers regain energy up to 1. On-shift workers lose energy only while
			// they are not training, sit at their own stand and have a car body there, at a rate
			// that empties full energy in WorkTimeInSeconds. Example: a resting worker at 0.5 is
			// full after 1800 seconds.
			if (!workingWorkers.Contains(worker))
			{
				worker.energy = Mathf.Min(1f, worker.energy + Time.deltaTime / restTimeInSeconds);
			}
			else if (!worker.trains && stand != null && stand.worker == worker && stand.IsSubassemblyAtStand())
			{
				worker.energy = Mathf.Max(0f, worker.energy - Time.deltaTime / worker.WorkTimeInSeconds());
			}
		}
	}

	public void Show()
	{
		// Opens the panel on the shift that is running now.
		selectedShift = Singleton<ProductionController>.Instance.shift;
		Singleton<AllWorkersPanel>.Instance.ShowPanel(true);
	}

	public void SelectShift(int shift)
	{
		selectedShift = shift;
		Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.AllWorkers);
	}

	public void SelectWorkingAndNotWorkingWorkers()
	{
		// Rebuilds the cache Update uses; RemoveWorker and ReplaceWorker call this after changing
		// who works.
		workingWorkers = data.employedWorkers.Where(w => w.workInformation.shift == Singleton<ProductionController>.Instance.shift).ToList();
	}

	private Worker GetEmployedWorker(string standName, int shift)
	{
		// EmployWorker refuses a second worker for the same stand and shift, so at most one match
		// is expected; null when there is none.
		return data.employedWorkers.FirstOrDefault(w => w.workInformation.standName == standName && w.workInformation.shift == shift);
	}

	public Worker WorkerWasEmployedOnStand(string standName)
	{
		return GetEmployedWorker(standName, selectedShift);
	}

	public Worker GetWorker(Stand stand, int shift)
	{
		return GetEmployedWorker(stand.standName, shift);
	}

	public bool MaintenancePersonIsHiredOnCurrentShift()
	{
		return GetEmployedWorker(maintenancePerson, Singleton<ProductionController>.Instance.shift) != null;
	}

	// The maintenance person can be employed once the last stand was built, as the human resources panel shows.
	private bool StandWasBuilt(string standName)
	{
		ProductionController productionController = Singleton<ProductionController>.Instance;
		// For the maintenance person the last stand decides; with no stands LastOrDefault gives
		// null and the result is false.
		Stand stand = standName == maintenancePerson ? productionController.stands.LastOrDefault() : productionController.GetStand(standName);
		return stand != null && stand.WasBuilt();
	}

	public void RecruitmentDepartment(string standName)
	{
		// Stored before the built check, so later candidate lookups use this stand even when the
		// panel doesn't open.
		selectedStandName = standName;
		if (!StandWasBuilt(standName))
		{
			return;
		}
		if (DateTime.UtcNow >= data.timeWhenNewWorkerOffersWillAppear)
		{
			NewNotEmployedWorkers();
		}
		// Refills the selected stand and shift when it has no candidates left.
		if (GetWorkersForStandAndShift().Count == 0)
		{
			AddCandidates(standName, selectedShift);
		}
		Singleton<PanelManager>.Instance.TryToClosePanel(Panel.AllWorkers);
		Singleton<RecruitmentDepartmentPanel>.Instance.ShowPanel(GetWorkersForStandAndShift());
	}

	public List<Worker> GetWorkersForStandAndShift()
	{
		return data.notEmployedWorkers.Where(w => w.workInformation.standName == selectedStandName && w.workInformation.shift == selectedShift).ToList();
	}

	// Candidates for every stand, the maintenance person and every shift; new ones come every day at 23:00 UTC.
	public void NewNotEmployedWorkers()
	{
		data.notEmployedWorkers.Clear();
		List<string> standNames = Singleton<ProductionController>.Instance.stands.Select(s => s.standName).ToList();
		standNames.Add(maintenancePerson);
		// Shifts run from 0 to numberOfShifts inclusive, so there are numberOfShifts + 1 of them.
		for (int shift = 0; shift <= Singleton<ProductionController>.Instance.numberOfShifts; shift++)
		{
			foreach (string standName in standNames)
			{
				AddCandidates(standName, shift);
			}
		}
		// Next refresh is at 23:00 UTC today, or tomorrow once that hour has passed. Example:
		// generated at 10:00 gives 23:00 the same day; generated at 23:30 gives 23:00 the next
		// day.
		data.timeWhenNewWorkerOffersWillAppear = DateTime.UtcNow.Date.AddHours(23);
		if (DateTime.UtcNow > data.timeWhenNewWorkerOffersWillAppear)
		{
			data.timeWhenNewWorkerOffersWillAppear = data.timeWhenNewWorkerOffersWillAppear.AddDays(1);
		}
		Save();
	}

	private void AddCandidates(string standName, int shift)
	{
		// Replaces rather than appends this pair's candidates; if the panel's count is zero, the
		// pair is left with none.
		data.notEmployedWorkers.RemoveAll(w => w.workInformation.standName == standName && w.workInformation.shift == shift);
		int candidates = Singleton<RecruitmentDepartmentPanel>.Instance.workers;
		for (int i = 0; i < candidates; i++)
		{
			data.notEmployedWorkers.Add(NewWorker(standName, shift, i == candidates - 1));
		}
	}

	// The last candidate is hired for crystals and is better; the company's upgrade brings better candidates.
	private Worker NewWorker(string standName, int shift, bool hiredByPayingCrystals)
	{
		Worker worker = new Worker();
		// One above the largest id among employed, not-employed and flash-shown workers, or 1 when
		// all are empty; a candidate dropped by AddCandidates frees his id unless it is in the
		// flash list.
		worker.id = data.employedWorkers.Concat(data.notEmployedWorkers).Select(w => w.id).Concat(data.workersForWhomFlashAnimationWasShown).DefaultIfEmpty(0).Max() + 1;
		worker.name = firstNames[Random.Range(0, firstNames.Length)] + " " + lastNames[Random.Range(0, lastNames.Length)];
		// Random.Range with ints excludes the upper bound, so perk indexes 0 to 6 are drawn.
		worker.perk = (Perks)Random.Range(0, perkNames.Length);
		worker.hiredByPayingCrystals = hiredByPayingCrystals;
		worker.workInformation.standName = standName;
		worker.workInformation.shift = shift;
		// Maintenance people get no trainings; others start with 0, 1 or 2.
		worker.availableTraining = worker.IsMaintenancePerson() ? 0 : Random.Range(0, 3);
		if (worker.perk == Perks.SpeedAtOneShift)
		{
			// Bonus shift from 0 to numberOfShifts, bonus percent from 10 to 30.
			worker.perkSpeedAtOneShift.shift = Random.Range(0, Singleton<ProductionController>.Instance.numberOfShifts + 1);
			worker.perkSpeedAtOneShift.percent = Random.Range(10, 31);
		}
		worker.SetMaxCharacteristics();
		// Upper end of each characteristic's roll: 5 for a normal candidate or 8 for a crystal
		// hire, times the upgrade multiplier.
		float quality = Singleton<CompanyUpgrades>.Instance.GetUpgradeMultiplier(CompanyUpgradeType.BetterCandidatesForJobs) * (hiredByPayingCrystals ? 8 : 5);
		Worker.Characteristics c = worker.characteristics;
		c.accuracy = Characteristic(worker, Perks.Accuracy, c.maxAccuracy, quality);
		c.speed = Characteristic(worker, Perks.Speed, c.maxSpeed, quality);
		c.strength = Characteristic(worker, Perks.Strength, c.maxStrength, quality);
		// 100 to 299 plus 10 per characteristic point; example: base 150 with 4, 5 and 3 gives
		// 270.
		worker.wages = Random.Range(100, 300) + 10 * (c.accuracy + c.speed + c.strength);
		return worker;
	}

	private int Characteristic(Worker worker, Perks strongSide, int max, float quality)
	{
		// Example: quality 8, a roll of 6.4 rounds to 6, the matching perk adds 3 for 9, and a max
		// of 15 keeps 9; the result always lies between 1 and max.
		return Mathf.Clamp(Mathf.RoundToInt(Random.Range(1f, quality)) + (worker.perk == strongSide ? 3 : 0), 1, max);
	}

	public IEnumerator ReplaceWorkers(float secondsLeft)
	{
		yield return new WaitForSeconds(secondsLeft);
		// Regenerates only if the expiry has really passed by the end of the wait, and then
		// refreshes the recruitment panel.
		if (DateTime.UtcNow >= data.timeWhenNewWorkerOffersWillAppear)
		{
			NewNotEmployedWorkers();
			Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.RecruitmentDepartment);
		}
	}

	public void ReplaceWorkersAdvertisement()
	{
		ReplaceSelectedCandidates();
	}

	public void ReplaceWorkersCrystals()
	{
		// Candidates change only when the crystals were subtracted.
		if (Player.SubtractCrystals(replaceWorkersPriceInCrystals))
		{
			ReplaceSelectedCandidates();
		}
	}

	private void ReplaceSelectedCandidates()
	{
		// Acts on the stand and shift that RecruitmentDepartment and SelectShift last set.
		AddCandidates(selectedStandName, selectedShift);
		Save();
		Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.RecruitmentDepartment);
	}

	// The worker works on the shift and at the stand he was a candidate for; wages and training are counted in game time from now.
	public void EmployWorker(Worker worker)
	{
		string standName = worker.workInformation.standName;
		// Rejected when the stand isn't built or the pair is already filled, or when a crystal
		// hire can't be paid; the crystal check comes last, so a hire rejected for another reason
		// costs nothing.
		if (!StandWasBuilt(standName) || GetEmployedWorker(standName, worker.workInformation.shift) != null
			|| (worker.hiredByPayingCrystals && !Player.SubtractCrystals(hiringWorkerPriceInCrystals)))
		{
			return;
		}
		data.notEmployedWorkers.Remove(worker);
		worker.energy = 1f;
		// Salary and training dates follow the player's game clock; the first extra training is
		// due 24 game hours after hiring.
		worker.dates.dateOfReceiptOfSalary = Singleton<Player>.Instance.dateTime;
		worker.dates.dateOfReceiptOfAvailableTraining = Singleton<Player>.Instance.dateTime.AddHours(24);
		data.employedWorkers.Add(worker);
		Singleton<Achievements>.Instance.SetAmountForAchievement(data.employedWorkers.Count, AchievementType.HAVE_WORKERS);
		// Only a worker on the running shift is put to work now.
		if (worker.workInformation.shift == Singleton<ProductionController>.Instance.shift)
		{
			ReplaceWorker(worker);
		}
		Save();
	}

	private void ReplaceWorker(Worker worker)
	{
		// A stand name with no stand is taken to be the maintenance person.
		Stand stand = Singleton<ProductionController>.Instance.GetStand(worker.workInformation.standName);
		if (stand != null)
		{
			stand.TryToReplaceWorker();
		}
		else
		{
			Singleton<MaintenancePerson>.Instance.TryToReplaceWorker();
		}
		SelectWorkingAndNotWorkingWorkers();
	}

	public void RemoveWorker(Worker worker)
	{
		data.employedWorkers.Remove(worker);
		Stand stand = Singleton<ProductionController>.Instance.GetStand(worker.workInformation.standName);
		if (stand == null)
		{
			Singleton<MaintenancePerson>.Instance.TryToReplaceWorker();
		}
		else if (stand.worker == worker)
		{
			stand.NoWorker();
		}
		SelectWorkingAndNotWorkingWorkers();
		Save();
	}

	public void DismissWorker(Worker worker)
	{
		RemoveWorker(worker);
		// Only dismissal counts toward this achievement; RemoveWorker alone doesn't.
		Singleton<Achievements>.Instance.AddAmountToAchievement(1, AchievementType.FIRE_WORKER);
	}

	// A worker already employed on that shift at the same stand takes the transferred worker's shift.
	public void TransferWorker(Worker worker, int shift)
	{
		int oldShift = worker.workInformation.shift;
		// Swap: if another worker holds the target shift at this stand, he moves to the old shift.
		// If the target equals the old shift, the lookup returns the worker himself and nothing
		// changes.
		Worker workerOnShift = GetEmployedWorker(worker.workInformation.standName, shift);
		if (workerOnShift != null)
		{
			workerOnShift.workInformation.shift = oldShift;
		}
		worker.workInformation.shift = shift;
		int currentShift = Singleton<ProductionController>.Instance.shift;
		// Both workers share one stand, so a single ReplaceWorker call updates that stand and the
		// cached list.
		if (oldShift == currentShift || shift == currentShift)
		{
			ReplaceWorker(worker);
		}
		Save();
	}

	// Wages for a game day are paid once the day has passed; the time away that the offline panel paid for is not paid again.
	public IEnumerator PayToWorkers(int delay)
	{
		yield return new WaitForSeconds(delay);
		DateTime now = Singleton<Player>.Instance.dateTime;
		if (timeAwayPaidFrom.HasValue)
		{
			foreach (Worker worker in data.employedWorkers)
			{
				// Example: paid offline at game time T, checked at T+8h, so every salary date
				// moves 8 game hours later.
				worker.dates.dateOfReceiptOfSalary += now - timeAwayPaidFrom.Value;
			}
			timeAwayPaidFrom = null;
		}
		int wages = 0;
		// A worker is due once his last payment is a game day old; his date is reset to now rather
		// than advanced a day, so one check pays him at most one day's wages. Example: last paid
		// 30 game hours ago means one payment, and the next is due 24 hours from now.
		foreach (Worker worker in data.employedWorkers.Where(w => now >= w.dates.dateOfReceiptOfSalary.AddDays(1)))
		{
			wages += worker.Wages();
			worker.dates.dateOfReceiptOfSalary = now;
		}
		// Nothing is subtracted or saved when no one was due.
		if (wages > 0)
		{
			Player.SubtractMoney(wages);
			Singleton<Achievements>.Instance.AddAmountToAchievement(wages, AchievementType.SPENT_ON_SALARY);
			Save();
		}
	}

	// The offline panel pays the wages for the time away; the game clock then moves on over that time.
	public void AddPaidWages(ulong wages)
	{
		Singleton<Achievements>.Instance.AddAmountToAchievement((long)wages, AchievementType.SPENT_ON_SALARY);
		// Whatever game time passes until the next PayToWorkers is added to every salary date.
		timeAwayPaidFrom = Singleton<Player>.Instance.dateTime;
	}

	// Every game day of work gives a worker one more training.
	public IEnumerator AddAvailableTrainingToWorkers(float delay)
	{
		yield return new WaitForSeconds(delay);
		DateTime now = Singleton<Player>.Instance.dateTime;
		foreach (Worker worker in data.employedWorkers.Where(w => !w.IsMaintenancePerson()))
		{
			if (now >= worker.dates.dateOfReceiptOfAvailableTraining)
			{
				// Counts the due date's day plus each full day after it, and the due date moves by
				// the same count. Example: due 2.5 days ago gives days = 3, three trainings, and
				// the next one is due half a day from now.
				int days = (int)(now - worker.dates.dateOfReceiptOfAvailableTraining).TotalDays + 1;
				worker.availableTraining += days;
				worker.dates.dateOfReceiptOfAvailableTraining = worker.dates.dateOfReceiptOfAvailableTraining.AddDays(days);
				Singleton<Tutorial>.Instance.TryToShow(TutorialStep.TrainingOfWorker);
			}
		}
	}

	public void AddAvailableTrainingForAllWorkers(int amount)
	{
		// Maintenance people are skipped, and the change is saved at once.
		foreach (Worker worker in data.employedWorkers.Where(w => !w.IsMaintenancePerson()))
		{
			worker.availableTraining += amount;
		}
		Save();
	}

	public bool CanTrain(Worker worker, int characteristic)
	{
		// Needs no running training, at least one available training and the characteristic still
		// below its Values(true) entry.
		return !worker.trains && !worker.IsMaintenancePerson() && worker.availableTraining > 0
			&& worker.characteristics.Values(false)[characteristic] < worker.characteristics.Values(true)[characteristic];
	}

	// Each training takes ten minutes longer than the one before.
	public float GetTrainingTimeInSeconds(Worker worker)
	{
		// Example: after two completed trainings the next one takes 600 × 3 = 1800 seconds.
		return 600f * (worker.trainingInformation.amountOfTrainingCompleted + 1);
	}

	// The worker stops working till the training ends; characteristic: 0 accuracy, 1 speed, 2 strength.
	public void StartTraining(Worker worker, int characteristic)
	{
		if (!CanTrain(worker, characteristic))
		{
			return;
		}
		Worker.TrainingEffects effects = worker.trainingInformation.trainingEffects;
		effects.willAccuracyIncrease = characteristic == 0;
		effects.willSpeedIncrease = characteristic == 1;
		effects.willStrengthIncrease = characteristic == 2;
		// Loyal workers' wages stay the same after training.
		effects.willWagesIncrease = worker.perk != Perks.Loyalty;
		// Real UTC end time, so a training also runs while the game is closed; Update finishes it
		// on the first frame after that time.
		worker.trainingInformation.endDate = DateTime.UtcNow.AddSeconds(GetTrainingTimeInSeconds(worker));
		worker.trains = true;
		Stand stand = Singleton<ProductionController>.Instance.GetStand(worker.workInformation.standName);
		if (stand != null && stand.worker == worker)
		{
			StartCoroutine(stand.appearance.workerAnimation.StartLearningAnimation());
		}
		Save();
	}

	private void FinishTraining(Worker worker)
	{
		Worker.TrainingEffects effects = worker.trainingInformation.trainingEffects;
		Worker.Characteristics c = worker.characteristics;
		worker.trainingInformation.amountOfTrainingCompleted++;
		c.accuracy += effects.willAccuracyIncrease ? 1 : 0;
		c.speed += effects.willSpeedIncrease ? 1 : 0;
		c.strength += effects.willStrengthIncrease ? 1 : 0;
		// A tenth added with integer division: 270 becomes 297, and wages below 10 gain nothing.
		worker.wages += effects.willWagesIncrease ? worker.wages / 10 : 0;
		worker.trains = false;
		// Available trainings never drop below zero.
		if (worker.availableTraining > 0)
		{
			worker.availableTraining--;
		}
		Singleton<Achievements>.Instance.AddAmountToAchievement(1, AchievementType.TRANING_COMPLETED);
		// The Outstanding worker earns the achievement once every characteristic equals its
		// Values(true) entry.
		if (worker.perk == Perks.Outstanding && c.Values(false).SequenceEqual(c.Values(true)))
		{
			Singleton<Achievements>.Instance.SetAmountForAchievement(1, AchievementType.UPGRADE_WORKER_TO_EXCELLENT);
		}
		Stand stand = Singleton<ProductionController>.Instance.GetStand(worker.workInformation.standName);
		if (stand != null && stand.worker == worker)
		{
			StartCoroutine(stand.appearance.workerAnimation.StopLearningAnimation());
			// Resets the work timing and restarts the worker, since StartTraining stopped him.
			stand.SetTimeOfFinishingSingleWork();
			stand.TryToStartWorkOfWorker();
		}
		Save();
	}

	public float GetTrainingTimeLeft(Worker worker)
	{
		// Zero once the end time has passed.
		return Mathf.Max(0f, (float)(worker.trainingInformation.endDate - DateTime.UtcNow).TotalSeconds);
	}

	public string GetTrainingText(float trainingTimeLeft)
	{
		return LocalizationManager.GetTextTranslation("Szkolenie") + "\n" + DisplayedLeftTime.WithSquareBrackets(trainingTimeLeft);
	}

	public string GetTrainingInformation(Worker worker)
	{
		return LocalizationManager.GetTextTranslation("Dostępne szkolenia:") + " " + worker.availableTraining;
	}

	public string GetPerkInformation(Worker worker)
	{
		string perk = LocalizationManager.GetTextTranslation("Cecha:") + " " + LocalizationManager.GetTextTranslation(perkNames[(int)worker.perk]);
		if (worker.perk == Perks.SpeedAtOneShift)
		{
			perk += " +" + worker.perkSpeedAtOneShift.percent + "% " + Sprites.shiftSprites[worker.perkSpeedAtOneShift.shift];
		}
		return perk;
	}

	public string GetWagesInformation(Worker worker, bool withBonus)
	{
		return LocalizationManager.GetTextTranslation("Wypłata:") + " " + (withBonus ? worker.Wages() : worker.GetWagesBeforeBonus()) + " " + Sprites.moneySprite;
	}

	public Sprite GetWorkerSprite(Worker worker)
	{
		Sprite[] sprites = Resources.LoadAll<Sprite>(worker.IsMaintenancePerson() ? "Sprites/Maintenance person" : "Sprites/Workers");
		// The sprite is picked by id modulo the sheet's count, so a worker keeps the same picture;
		// null when nothing loads.
		return sprites.Length > 0 ? sprites[worker.id % sprites.Length] : null;
	}

	// Seconds between the worker's taps: the faster he is, the shorter; the company's upgrade speeds the production up.
	public float GetTimeOfFinishingSingleWork(Worker worker)
	{
		// Example: speed 20 with multiplier 1 gives 3 × 0.5 = 1.5 seconds.
		return 3f * (1f - worker.characteristics.speed / 40f) / Singleton<CompanyUpgrades>.Instance.GetUpgradeMultiplier(CompanyUpgradeType.FasterManufacturing);
	}

	public List<AssemblyWorker> GetWorkers()
	{
		// Converts each employed worker into an AssemblyWorker: characteristics are clamped to
		// 1–20 and wages to 100–300. A training worker gets DateTime.MinValue and his end time in
		// local time; the others get nulls.
		return data.employedWorkers.Select(w => new AssemblyWorker((WorkerShift)w.workInformation.shift,
			Mathf.Clamp(w.characteristics.accuracy, 1, 20), Mathf.Clamp(w.characteristics.speed, 1, 20), Mathf.Clamp(w.characteristics.strength, 1, 20),
			Mathf.Clamp(w.Wages(), 100, 300), w.trains ? DateTime.MinValue : (DateTime?)null, w.trains ? w.trainingInformation.endDate.ToLocalTime() : (DateTime?)null,
			w.IsMaintenancePerson(), Singleton<ProductionController>.Instance.GetStandNumber(w.workInformation.standName))).ToList();
	}
}
