/*
 * Tests for human resources: the workers panel, hiring through the recruitment department, crystal
 * and ad prices, dismissal, transfer between the three shifts, training, shift changes with daily
 * wages, reloading after a restart, work speed and the maintenance person. Most tests first build
 * stand 1 with BuiltStand, hire through GameRun.Hire, then either open panels and click their
 * buttons or call HumanResources directly. Shown, Row, Text and Click find UI by hierarchy paths
 * under the clone of a panel's prefab, so renaming a prefab child breaks these tests. Results are
 * checked on HumanResources.data, the stand's worker, the player's money and crystals, and the
 * saved "humanResources" JSON string.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Human resources: the panel, hiring, shifts, dismissal, transfer, training, the maintenance person, the workers' work.
public class WorkersTests
{
	/// <summary>
	/// Stand 1's name as Hire and the saved JSON use it.
	/// </summary>
	const string FirstStand = "rama";

	// The stand as the player builds it: the build button, then its building time cut after ads.
	static Stand BuiltStand(int number)
	{
		Stand stand = ProductionController.Instance.GetStand(number);
		// A stand that is already built is returned as it is.
		if (!stand.WasBuilt())
		{
			// A build already in progress is not paid for a second time.
			if (!stand.buildingInProgress)
			{
				// The building price is added first so the player can afford the build.
				Player.AddMoney(stand.buildingPrice);
				stand.StartBuilding();
			}
			// Three time cuts followed by one second of game time are enough for the build to
			// finish, and the assertion below checks that it did.
			for (int i = 0; i < 3; i++)
				stand.ReduceUpgradeTime(); // the time cut after an ad
			GameRun.Seconds(1);
		}
		Assert.True(stand.WasBuilt());
		return stand;
	}

	// A worker hired through the recruitment department for a stand and a shift (a candidate paid in money).
	// The panel a singleton shows: the copy of its prefab under it.
	static Transform Shown(Component owner, string prefab)
	{
		// Unlike a check on activeSelf, this finds the clone even when it is inactive. The null
		// test skips destroyed children, and the assertion below fails with the prefab's name when
		// nothing is found.
		Transform panel = owner.transform.Cast<Transform>().LastOrDefault(t => t != null && t.name == prefab + "(Clone)");
		Assert.True(panel != null, prefab + " is not shown");
		return panel;
	}

	static Transform Row(Transform allWorkers, int index)
	{
		// Rows follow the stands in order. In these tests row 0 is stand 1 and row 5, the last
		// one, is the maintenance person.
		return allWorkers.Find("Mask/Content").GetChild(index);
	}

	static string Text(Transform t, string path)
	{
		Transform found = t.Find(path);
		// Legacy Text is tried first, then TextMeshProUGUI. If a node has neither, this throws.
		Text text = found.GetComponents<Text>().FirstOrDefault();
		return text != null ? text.text : found.GetComponent<TextMeshProUGUI>().text;
	}

	static void Click(Transform t, string path)
	{
		Button button = t.Find(path).GetComponent<Button>();
		// A disabled button fails the test instead of being clicked silently.
		Assert.True(button.interactable, path + " is off");
		button.onClick.Invoke();
		GameRun.Frames(2);
	}

	static int NextShift()
	{
		// Shifts are numbered 0 to 2 and wrap around: from shift 2 the next shift is 0.
		return (ProductionController.Instance.shift + 1) % 3;
	}

	[Fact]
	public void HumanResourcesPanelShowsARowPerStandAndOneForTheMaintenancePerson()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		BuiltStand(1);
		Worker worker = GameRun.Hire(FirstStand, ProductionController.Instance.shift);

		Menu.Instance.HumanResourcesButton();
		GameRun.Frames(2);

		Transform panel = Shown(AllWorkersPanel.Instance, "All workers");
		// Six rows: five stands and one for the maintenance person.
		Assert.Equal(6, panel.Find("Mask/Content").childCount);
		Assert.Equal("Stanowisko - zawieszenie", Text(Row(panel, 1), "Title"));
		Assert.Equal("Konserwator", Text(Row(panel, 5), "Title"));
		Transform employed = Row(panel, 0).Find("Worker employed");
		Assert.True(employed.gameObject.activeSelf);
		Assert.False(Row(panel, 0).Find("No worker").gameObject.activeSelf);
		Assert.Equal(worker.name, Text(employed, "Information/Worker name"));
		// Only the fixed prefixes are checked, because the perk and the energy values differ from
		// worker to worker.
		Assert.StartsWith("Cecha: ", Text(employed, "Information/Perk"));
		Assert.Equal("Dostępne szkolenia: " + worker.availableTraining, Text(employed, "Information/Available training"));
		Assert.StartsWith("Wypłata: " + worker.Wages() + " ", Text(employed, "Information/Wages"));
		Assert.StartsWith("Może pracować: [", Text(employed, "Energy/May work"));
		Assert.True(Row(panel, 1).Find("No worker").gameObject.activeSelf);
	}

	[Fact]
	public void ShiftButtonShowsTheWorkersOfTheChosenShift()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		BuiltStand(1);
		GameRun.Hire(FirstStand, ProductionController.Instance.shift);
		Menu.Instance.HumanResourcesButton();
		GameRun.Frames(2);

		int other = NextShift();
		// The shift buttons are named by shift number under "Shift".
		Click(Shown(AllWorkersPanel.Instance, "All workers"), "Shift/" + other);

		Assert.Equal(other, HumanResources.Instance.selectedShift);
		Transform panel = Shown(AllWorkersPanel.Instance, "All workers");
		// The worker was hired on the current shift, so on the other shift stand 1's row shows no
		// worker.
		Assert.True(Row(panel, 0).Find("No worker").gameObject.activeSelf);
		// The chosen shift's button is disabled and the others stay enabled.
		Assert.False(panel.Find("Shift/" + other).GetComponent<Button>().interactable);
		Assert.True(panel.Find("Shift/" + ProductionController.Instance.shift).GetComponent<Button>().interactable);
	}

	[Fact]
	public void EmployingACandidatePutsHimOnTheStandsShiftAndSavesHumanResources()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		Stand stand = BuiltStand(1);
		Menu.Instance.HumanResourcesButton();
		GameRun.Frames(2);

		Click(Row(Shown(AllWorkersPanel.Instance, "All workers"), 0), "No worker/Employ");
		Transform recruitment = Shown(RecruitmentDepartmentPanel.Instance, "Recruitment Department");
		Assert.Equal("Stanowisko - rama", Text(recruitment, "Title"));
		// Candidate 0 in the list is the one shown in the panel's first slot.
		Worker candidate = HumanResources.Instance.GetWorkersForStandAndShift()[0];
		Assert.Equal(candidate.name, Text(recruitment, "Workers/Candidate 0/Information/Worker name"));
		Click(recruitment, "Workers/Candidate 0/Employ");

		Assert.Contains(candidate, HumanResources.data.employedWorkers);
		Assert.Equal(ProductionController.Instance.shift, candidate.workInformation.shift);
		Assert.Same(candidate, stand.worker);
		// The saved JSON lists the new worker first among the employed, with its id as its first
		// field.
		Assert.StartsWith("{\"employedWorkers\":[{\"id\":" + candidate.id + ",", SaveGame.GetString("humanResources"));
		Assert.Equal(candidate.name, Text(Row(Shown(AllWorkersPanel.Instance, "All workers"), 0), "Worker employed/Information/Worker name"));
	}

	[Fact]
	public void AStandNotBuiltYetCantGetAWorker()
	{
		GameRun.NewPlayer();
		Stand stand = ProductionController.Instance.GetStand(1);
		Assert.False(stand.WasBuilt());
		Menu.Instance.HumanResourcesButton();
		GameRun.Frames(2);

		Button employ = Row(Shown(AllWorkersPanel.Instance, "All workers"), 0).Find("No worker/Employ").GetComponent<Button>();
		// The Employ button of an unbuilt stand is disabled.
		Assert.False(employ.interactable);
		// Calling RecruitmentDepartment directly is also refused: no panel opens and no one is
		// hired.
		HumanResources.Instance.RecruitmentDepartment(FirstStand);
		GameRun.Frames(2);
		Assert.False(PanelManager.Instance.IsPanelVisible(Panel.RecruitmentDepartment));
		Assert.Empty(HumanResources.data.employedWorkers);
	}

	[Fact]
	public void TheLastCandidateCostsCrystalsAndNewCandidatesComeForCrystalsOrAfterAnAd()
	{
		GameRun.NewPlayer();
		BuiltStand(1);
		HumanResources.Instance.RecruitmentDepartment(FirstStand);
		GameRun.Frames(2);
		Transform recruitment = Shown(RecruitmentDepartmentPanel.Instance, "Recruitment Department");
		long crystals = Player.Instance.crystals;

		// Candidates are compared as name plus wages, so a replacement shows up as a change of
		// these strings.
		string[] before = HumanResources.Instance.GetWorkersForStandAndShift().Select(w => w.name + w.wages).ToArray();
		Click(recruitment, "Replace workers advertisement");
		// Replacing after an ad costs no crystals.
		Assert.Equal(crystals, Player.Instance.crystals);
		string[] afterAd = HumanResources.Instance.GetWorkersForStandAndShift().Select(w => w.name + w.wages).ToArray();
		Assert.NotEqual(before, afterAd);

		Click(recruitment, "Replace workers currency");
		Assert.Equal(crystals - HumanResources.Instance.replaceWorkersPriceInCrystals, Player.Instance.crystals);
		Assert.NotEqual(afterAd, HumanResources.Instance.GetWorkersForStandAndShift().Select(w => w.name + w.wages).ToArray());

		// The panel is looked up again after the paid replacement before its candidates are read.
		recruitment = Shown(RecruitmentDepartmentPanel.Instance, "Recruitment Department");
		// Slot 3 holds the candidate who is hired for crystals.
		Worker better = HumanResources.Instance.GetWorkersForStandAndShift()[3];
		Assert.True(better.hiredByPayingCrystals);
		Assert.StartsWith("Zatrudnij " + HumanResources.Instance.hiringWorkerPriceInCrystals + " ", Text(recruitment, "Workers/Candidate 3/Employ/Text"));
		Click(recruitment, "Workers/Candidate 3/Employ");
		// Worked example: with C crystals at the start, the total after both steps is C minus the
		// replacement price minus the hiring price.
		Assert.Equal(crystals - HumanResources.Instance.replaceWorkersPriceInCrystals - HumanResources.Instance.hiringWorkerPriceInCrystals, Player.Instance.crystals);
		Assert.Contains(better, HumanResources.data.employedWorkers);
	}

	[Fact]
	public void AfterAHireTheCandidatesLeftAreShownAndNewOnesTakeTheirOwnPrices()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		BuiltStand(1);
		// Moving the next offer a day ahead keeps the list from being refilled during the test.
		HumanResources.data.timeWhenNewWorkerOffersWillAppear = DateTime.UtcNow.AddDays(1); // no new day's candidates in between
		// Hiring and then dismissing a worker uses up one candidate of this stand and shift.
		HumanResources.Instance.DismissWorker(GameRun.Hire(FirstStand, ProductionController.Instance.shift));
		// With no crystals left, any candidate that costs crystals cannot be hired.
		Player.SubtractCrystals(Player.Instance.crystals);
		HumanResources.Instance.RecruitmentDepartment(FirstStand);
		GameRun.Frames(2);
		Transform recruitment = Shown(RecruitmentDepartmentPanel.Instance, "Recruitment Department");
		// After the hire, slot 3 is hidden and the last candidate shown, slot 2, is the one priced
		// in crystals, so its button is off.
		Assert.False(recruitment.Find("Workers/Candidate 3").gameObject.activeSelf);
		Assert.False(recruitment.Find("Workers/Candidate 2/Employ").GetComponent<Button>().interactable);

		Click(recruitment, "Replace workers advertisement");
		Click(recruitment, "Replace workers advertisement");
		// After the replacements, the crystal price sits on slot 3 again, and slot 2 is hired for
		// money as plain "Zatrudnij".
		Assert.Single(recruitment.Find("Workers/Candidate 3/Employ").GetComponents<PayButton>());
		Assert.Equal("Zatrudnij", Text(recruitment, "Workers/Candidate 2/Employ/Text"));
		Worker candidate = HumanResources.Instance.GetWorkersForStandAndShift()[2];
		Click(recruitment, "Workers/Candidate 2/Employ");
		Assert.Contains(candidate, HumanResources.data.employedWorkers);
	}

	[Fact]
	public void DismissingAWorkerCostsThreeTimesHisWages()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		Stand stand = BuiltStand(1);
		Worker worker = GameRun.Hire(FirstStand, ProductionController.Instance.shift);
		Menu.Instance.HumanResourcesButton();
		GameRun.Frames(2);
		Click(Row(Shown(AllWorkersPanel.Instance, "All workers"), 0), "Worker employed/Buttons/Dismiss");
		ulong money = Player.Instance.money;

		Click(Shown(DismissPanel.Instance, "Dismissal panel"), "Pay/Button");

		// Worked example: wages of 100 and money M leave M minus 300.
		Assert.Equal(money - (ulong)(3 * worker.Wages()), Player.Instance.money);
		Assert.DoesNotContain(worker, HumanResources.data.employedWorkers);
		Assert.Null(stand.worker);
		// The dismissed worker's id no longer appears among the saved workers.
		Assert.DoesNotContain("\"id\":" + worker.id + ",", SaveGame.GetString("humanResources"));
		Assert.True(Row(Shown(AllWorkersPanel.Instance, "All workers"), 0).Find("No worker").gameObject.activeSelf);
	}

	[Fact]
	public void DismissalAfterAnAdIsFreeAndWithoutMoneyThePayButtonIsOff()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		BuiltStand(1);
		Worker worker = GameRun.Hire(FirstStand, ProductionController.Instance.shift);
		// This leaves money at exactly three times the wages minus one, for example 299 for wages
		// of 100, which is one short of the dismissal fee.
		Player.SubtractMoney(Player.Instance.money - (ulong)(3 * worker.Wages() - 1));
		ulong money = Player.Instance.money;

		DismissPanel.Instance.ShowPanel(worker);
		GameRun.Frames(2);
		Transform dismissal = Shown(DismissPanel.Instance, "Dismissal panel");
		// With the money short, the Pay button is disabled while the worker stays employed.
		Assert.False(dismissal.Find("Pay/Button").GetComponent<Button>().interactable);
		Assert.Contains(worker, HumanResources.data.employedWorkers);

		Click(dismissal, "Advertisement/Button");
		Assert.DoesNotContain(worker, HumanResources.data.employedWorkers);
		// The dismissal after an ad takes no money.
		Assert.Equal(money, Player.Instance.money);
	}

	[Fact]
	public void TransferMovesAWorkerToAnotherShift()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		Stand stand = BuiltStand(1);
		Worker worker = GameRun.Hire(FirstStand, ProductionController.Instance.shift);
		Menu.Instance.HumanResourcesButton();
		GameRun.Frames(2);
		Click(Row(Shown(AllWorkersPanel.Instance, "All workers"), 0), "Worker employed/Buttons/Transfer");
		Transform transfer = Shown(TransferPanel.Instance, "Transfer panel");
		// The worker's own shift offers no Transfer button.
		Assert.False(transfer.Find("Shift/" + ProductionController.Instance.shift + "/Transfer").gameObject.activeSelf);

		Click(transfer, "Shift/" + NextShift() + "/Transfer");

		Assert.Equal(NextShift(), worker.workInformation.shift);
		// The stand holds the current shift's worker, so a worker moved to another shift leaves it
		// empty.
		Assert.Null(stand.worker);
		// The worker's work information is saved with the new shift. Because "notEmployedWorkers"
		// follows directly, he is the last of the employed workers.
		Assert.Contains("\"standName\":\"rama\",\"shift\":" + NextShift() + "}}],\"notEmployedWorkers\"", SaveGame.GetString("humanResources"));
	}

	[Fact]
	public void TransferToAShiftWithAWorkerSwapsTheirShifts()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		Stand stand = BuiltStand(1);
		int shift = ProductionController.Instance.shift;
		Worker moved = GameRun.Hire(FirstStand, shift);
		Worker other = GameRun.Hire(FirstStand, NextShift());

		// The target shift is already taken, so the two workers change shifts.
		HumanResources.Instance.TransferWorker(moved, NextShift());

		Assert.Equal(NextShift(), moved.workInformation.shift);
		Assert.Equal(shift, other.workInformation.shift);
		// The other worker is now on the current shift, so he takes stand 1.
		Assert.Same(other, stand.worker);
	}

	[Fact]
	public void TrainingTakesItsTimeAndRaisesTheCharacteristic()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		Stand stand = BuiltStand(1);
		Worker worker = GameRun.Hire(FirstStand, ProductionController.Instance.shift);
		worker.perk = Perks.Speed; // not loyal: his wages rise after the training
		worker.availableTraining = 1;
		// Speed one below its maximum means a single training brings it to the maximum.
		worker.characteristics.speed = worker.characteristics.maxSpeed - 1;
		int wages = worker.wages;
		Menu.Instance.HumanResourcesButton();
		GameRun.Frames(2);
		Click(Row(Shown(AllWorkersPanel.Instance, "All workers"), 0), "Worker employed/Buttons/Training");

		Click(Shown(TrainingPanel.Instance, "Training panel"), "Characteristics/Speed");
		GameRun.Seconds(3);

		Assert.True(worker.trains);
		Assert.StartsWith("Szkolenie\n[", Text(Row(Shown(AllWorkersPanel.Instance, "All workers"), 0), "Worker employed/Image/Training in progress"));
		// The training lasts ten minutes. About three seconds have passed, so between 590 and 600
		// seconds are left.
		Assert.InRange(HumanResources.Instance.GetTrainingTimeLeft(worker), 590f, 600f);

		// An end date of now lets the next frames finish the training.
		worker.trainingInformation.endDate = DateTime.UtcNow; // the ten minutes of the training have passed
		GameRun.Frames(2);
		Assert.False(worker.trains);
		Assert.Equal(worker.characteristics.maxSpeed, worker.characteristics.speed);
		Assert.Equal(0, worker.availableTraining);
		// The rise is a tenth with integer division, for example 250 becomes 275 and 255 becomes
		// 280.
		Assert.Equal(wages + wages / 10, worker.wages);
		Assert.Same(worker, stand.worker);
		// With speed at its maximum and no training left, he cannot train again.
		Assert.False(HumanResources.Instance.CanTrain(worker, 1));
	}

	[Fact]
	public void AtAShiftChangeTheStandTakesTheShiftsWorkerAndWagesArePaidDaily()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		Stand stand = BuiltStand(1);
		Worker now = GameRun.Hire(FirstStand, ProductionController.Instance.shift);
		int next = NextShift();
		Worker later = GameRun.Hire(FirstStand, next);
		Assert.Same(now, stand.worker);
		// a frame's raw material bought in the storehouse: its part comes to his stand and he works it
		Storehouse.Instance.AddRawMaterialsToStand(1, 1, Storehouse.Instance.GetPriceForBuyingMaterials(1, 1));
		GameRun.Seconds(15);
		Assert.True(now.energy < 1f, "the worker at a part tires");

		// Shifts start at 6, 14 and 22 o'clock. The clock is set 30 seconds before the next
		// shift's start today, or tomorrow if that moment has already passed. For example, at
		// 10:00 with next shift 1 it becomes 13:59:30 today; with next shift 0, 05:59:30 is
		// already past, so it becomes 05:59:30 the next day.
		DateTime date = Player.Instance.dateTime, shiftStart = date.Date.AddHours(new[] { 6, 14, 22 }[next]).AddSeconds(-30);
		Player.Instance.dateTime = shiftStart > date ? shiftStart : shiftStart.AddDays(1); // the game clock near the next shift
		GameRun.Seconds(17);

		Assert.Equal(next, ProductionController.Instance.shift);
		// After the change, the stand takes the worker of the new shift.
		Assert.Same(later, stand.worker);
		float energy = now.energy;

		ulong money = Player.Instance.money;
		// Moving the game date forward a day triggers the daily wage payment.
		Player.Instance.dateTime = Player.Instance.dateTime.AddDays(1); // a game day later
		GameRun.Seconds(6);
		// The day's wages of both workers are paid once: money minus the sum of their two wages.
		Assert.Equal(money - (ulong)(now.Wages() + later.Wages()), Player.Instance.money);
		Assert.True(now.energy > energy, "the worker off his shift rests");
	}

	[Fact]
	public void HiredWorkersAreBackAtTheirStandsAfterARestart()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		BuiltStand(1);
		Worker worker = GameRun.Hire(FirstStand, ProductionController.Instance.shift);

		GameRun.Restart();
		GameRun.Frames(10);

		// The restart loads exactly one employed worker. This is a new object, so it is matched by
		// name.
		Worker loaded = Assert.Single(HumanResources.data.employedWorkers);
		Assert.Equal(worker.name, loaded.name);
		// The loaded worker is the one placed at stand 1.
		Assert.Same(loaded, ProductionController.Instance.GetStand(1).worker);
		// The candidates for the stand are saved and loaded as well.
		Assert.Contains(HumanResources.data.notEmployedWorkers, w => w.workInformation.standName == FirstStand);
	}

	[Fact]
	public void AWorkerTapsFasterOnHisPerksShiftAndSlowerWithoutEnergy()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		Stand stand = BuiltStand(1);
		int shift = ProductionController.Instance.shift;
		HumanResources.Instance.SelectShift(shift);
		HumanResources.Instance.RecruitmentDepartment(FirstStand);
		// A money candidate is taken so no crystals are needed.
		Worker worker = HumanResources.Instance.GetWorkersForStandAndShift().First(w => !w.hiredByPayingCrystals);
		worker.characteristics.speed = 0; // a tap every 3 s
		worker.perk = Perks.SpeedAtOneShift;
		worker.perkSpeedAtOneShift.shift = shift;
		// The perk speeds him up by half, but only on the shift it names.
		worker.perkSpeedAtOneShift.percent = 50;
		HumanResources.Instance.EmployWorker(worker);
		// EmployWorker is called directly, so the recruitment panel opened above has to be closed
		// here.
		PanelManager.Instance.TryToClosePanel(Panel.RecruitmentDepartment);
		Storehouse.Instance.AddRawMaterialsToStand(1, 50, Storehouse.Instance.GetPriceForBuyingMaterials(1, 50, true));
		// He starts tapping only once a subassembly is on the stand, so the loop waits up to 20
		// seconds for one.
		for (int i = 0; i < 20 && stand.subassembly == null; i++)
			GameRun.Seconds(1);
		Assert.NotNull(stand.subassembly);

		int taps = stand.productionTaps;
		GameRun.Seconds(9);
		int fast = stand.productionTaps - taps;
		Assert.True(worker.energy < 1f, "his energy runs down as he works");

		// Moving the perk to another shift measures his normal speed over the same nine seconds.
		worker.perkSpeedAtOneShift.shift = (shift + 1) % 3;
		taps = stand.productionTaps;
		GameRun.Seconds(9);
		int normal = stand.productionTaps - taps;

		// A tiny amount of energy is used up in one frame, and the next assertion shows it stops
		// at zero rather than going below.
		worker.energy = 0.00001f; // his energy is at its end
		GameRun.Frames(2);
		Assert.Equal(0f, worker.energy);
		taps = stand.productionTaps;
		GameRun.Seconds(9);
		int tired = stand.productionTaps - taps;

		// Each phase counts the taps made in nine seconds. Without energy he makes at most one
		// tap.
		Assert.True(fast > normal && normal > tired && tired <= 1, fast + " > " + normal + " > " + tired);
	}

	[Fact]
	public void ExplanationOfPerksListsEveryPerk()
	{
		GameRun.NewPlayer();
		Menu.Instance.HumanResourcesButton();
		GameRun.Frames(2);

		Click(Shown(AllWorkersPanel.Instance, "All workers"), "Explanation of perks");

		Transform content = Shown(ExplanationOfPerksPanel.Instance, "Explanation of perks panel").Find("Mask/Content");
		// There is one row for each value of the Perks enum.
		Assert.Equal(Enum.GetNames(typeof(Perks)).Length, content.childCount);
		Assert.Equal("- Szybki: szybkość większa o 3\n- Szybkość do 15\n\n\n", Text(content.GetChild(0), "Information"));
	}

	[Fact]
	public void MaintenancePersonWalksToAWornStandAndRepairsIt()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		Stand stand = BuiltStand(1);
		for (int n = 2; n <= 5; n++)
			BuiltStand(n);
		// Setting units produced to the durability minimum makes the stand ask for maintenance.
		stand.data.unitsProduced = stand.durablityMin; // the stand has made its parts and wants maintenance
		Assert.True(stand.StandWillSoonRequireMaintenance());

		// The maintenance person is hired under the stand name "Konserwator".
		Worker worker = GameRun.Hire("Konserwator", ProductionController.Instance.shift);
		Assert.True(worker.IsMaintenancePerson());
		Assert.True(HumanResources.Instance.MaintenancePersonIsHiredOnCurrentShift());
		// The loop waits up to 20 seconds until the required repair clicks drop below the full
		// count, which means he has reached the stand and started repairing.
		for (int i = 0; i < 20 && stand.RepairClicksRequired() == stand.clicksToRepair; i++)
			GameRun.Seconds(1);

		Assert.True(stand.RepairClicksRequired() < stand.clicksToRepair, "he repairs the stand");
		Assert.Equal(new Vector3(3f, -1f, 0f), MaintenancePerson.Instance.transform.position); // at stand 1, as the scene's path ends
	}
}
