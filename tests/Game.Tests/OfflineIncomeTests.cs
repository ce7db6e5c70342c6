/*
 * Tests for the game's powerups, its offline-income panel and what time away does to production,
 * sales, wages and timers, driven through GameRun calls that start a new player, advance frames or
 * seconds and restart the game. Away fakes time away by committing the save, moving the stored
 * saved-at timestamp into the past and restarting. Powerup tests switch on
 * PowerupsController.isTestingMode, wait for a powerup to appear, tap it through its clickable
 * child and reset the static switches in finally blocks. Offline panel values are read back from
 * its UI hierarchy by object name through OfflinePanel and Amount.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class OfflineIncomeTests
{
	// The powerups show up after their testing timeouts (2-5 s) instead of minutes.
	static void StartWithQuickPowerups()
	{
		GameRun.NewPlayer();
		PowerupsController.isTestingMode = true;
	}

	static IEnumerable<T> All<T>() where T : DefaultPowerup
	{
		// Looks exactly two levels down: each direct child of the controller is a container, and
		// every T component on each of that container's children is yielded. A powerup nested any
		// deeper is not found.
		foreach (Transform container in PowerupsController.Instance.transform)
			foreach (Transform child in container)
				foreach (T powerup in child.gameObject.GetComponents<T>())
					yield return powerup;
	}

	// the powerup's animation is on screen
	static bool Showing(DefaultPowerup powerup)
	{
		// Only direct children are checked, for the "(Clone)" name Unity gives an instantiated
		// prefab copy of the powerup's animation.
		foreach (Transform child in powerup.transform)
			if (child.name == powerup.powerupName + "(Clone)")
				return true;
		return false;
	}

	static T WaitFor<T>(string id = null) where T : DefaultPowerup
	{
		// Polls for at most 6000 frames, advancing one frame after each miss. With id null any T
		// on screen qualifies; otherwise its powerupId must match too. The exception names the id,
		// or the type when no id was given.
		for (int frame = 0; frame < 6000; frame++)
		{
			// FirstOrDefault takes the first match in hierarchy order, so with several on screen
			// the earliest in the controller's children wins.
			T shown = All<T>().FirstOrDefault(p => (id == null || p.powerupId == id) && Showing(p));
			if (shown != null)
				return shown;
			GameRun.Frames(1);
		}
		throw new Exception((id ?? typeof(T).Name) + " never showed up");
	}

	static void Tap(DefaultPowerup powerup)
	{
		// Goes through the "Clickable" child's PowerupClickable.Click, the same path a player's
		// tap takes. If the child is missing, Find returns null and this throws
		// NullReferenceException.
		powerup.transform.Find("Clickable").GetComponent<PowerupClickable>().Click();
	}

	// the game closed and started again after the given time away
	static void Away(TimeSpan time)
	{
		// The current state is committed first, so the restart loads what the test built and not
		// an older save.
		SaveGame.Instance.ForceInstantCommit();
		// The timestamp is now minus the time away, written with the invariant culture,
		// JSON-serialized as a string and passed through XORCipher.Encrypt before it is stored.
		// Away(TimeSpan.FromHours(2)) stores a moment two hours ago.
		PlayerPrefs.SetString("savegame savedAt", XORCipher.Encrypt(JsonConvert.SerializeObject((DateTime.UtcNow - time).ToString(CultureInfo.InvariantCulture))));
		// PlayerPrefs.Save flushes the changed key before Restart reloads it.
		PlayerPrefs.Save();
		GameRun.Restart();
	}

	// the bonuses' switches are static: none may stay on for the next test
	static void EndPowerups()
	{
		// Called from the finally blocks of tests that can switch a timed bonus on; the chained
		// assignments clear every kite and roe flag.
		PowerupsController.isTestingMode = false;
		PowerupBonuses.kiteBonusIsActive = PowerupBonuses.roeBonusIsActive = false;
		KitePowerup.cheaperBuildingsUpgradePowerupIsOn = KitePowerup.cheaperRawMaterialsPowerupIsOn = KitePowerup.higherTapPowerPowerupIsOn = false;
		RoePowerup.fasterCarsProductionPowerupIsOn = RoePowerup.fasterCarsSellingPowerupIsOn = RoePowerup.moreExpensiveCarsPowerupIsOn = false;
	}

	static long PowerupsClicked()
	{
		// First throws if the save has no PowerUp achievement, which fails the test instead of
		// reading zero.
		return Achievements.Instance.data.achievements.First(a => a.type == AchievementType.PowerUp).amount;
	}

	[Fact]
	public void TappedPlaneGivesThreeTimesTheCarsMaxPrice()
	{
		StartWithQuickPowerups();
		try
		{
			PlanePowerup plane = WaitFor<PlanePowerup>();
			// Money is read after the plane is on screen and before the tap, so only the tap's
			// reward is compared.
			ulong money = Player.Instance.money;
			Tap(plane);
			GameRun.Frames(1);

			// The reward is three times the current model's MaxPrice, cast to ulong: a MaxPrice of
			// 1000 would add 3000.
			Assert.Equal(money + (ulong)(Production.Instance.currentlyManufacturedCar.MaxPrice() * 3), Player.Instance.money);
			Assert.Equal(1, PowerupsClicked());
			Assert.False(Showing(plane));
		}
		finally
		{
			PowerupsController.isTestingMode = false;
		}
	}

	[Fact]
	public void TappedGnomeGivesThreeCrystalsAfterItsAnimation()
	{
		StartWithQuickPowerups();
		try
		{
			GnomePowerup gnome = WaitFor<GnomePowerup>();
			// Crystals are checked at 0.5 s and again at 2 s after the tap: the three crystals
			// must arrive between the two checks, not at the tap.
			long crystals = Player.Instance.crystals;
			Tap(gnome);
			GameRun.Seconds(0.5f);
			Assert.Equal(crystals, Player.Instance.crystals);
			GameRun.Seconds(1.5f);

			Assert.Equal(crystals + 3, Player.Instance.crystals);
			Assert.False(Showing(gnome));
		}
		finally
		{
			PowerupsController.isTestingMode = false;
		}
	}

	[Fact]
	public void UntappedPowerupLeavesAfterItsTimeAndComesBackLater()
	{
		StartWithQuickPowerups();
		try
		{
			GnomePowerup gnome = WaitFor<GnomePowerup>();
			long crystals = Player.Instance.crystals;
			// Ten and a half seconds untapped is past the gnome's time on screen, so its animation
			// is gone.
			GameRun.Seconds(10.5f);
			Assert.False(Showing(gnome));

			// a tap that comes too late gives nothing
			Tap(gnome);
			GameRun.Seconds(2);
			Assert.Equal(crystals, Player.Instance.crystals);

			// Assert.Same requires the returning gnome to be the same component instance, not a
			// new one.
			Assert.Same(gnome, WaitFor<GnomePowerup>());
		}
		finally
		{
			PowerupsController.isTestingMode = false;
		}
	}

	[Fact]
	public void FansKiteGivesFiveToTwentyFourFans()
	{
		StartWithQuickPowerups();
		try
		{
			KitePowerup kite = WaitFor<KitePowerup>("Kite more fans");
			long fans = Player.Instance.fans;
			Tap(kite);
			GameRun.Frames(1);

			// The inclusive range allows any gain from 5 to 24 fans; this kite sets no timed bonus
			// flag.
			Assert.InRange(Player.Instance.fans - fans, 5, 24);
			Assert.False(PowerupBonuses.kiteBonusIsActive);
		}
		finally
		{
			PowerupsController.isTestingMode = false;
		}
	}

	[Fact]
	public void BuildingsKiteMakesUpgradesCheaperWhileItsHudTimerRuns()
	{
		StartWithQuickPowerups();
		try
		{
			KitePowerup kite = WaitFor<KitePowerup>("Kite cheaper buildings");
			// Stand 1's upgrade price goes from 1000 to 800, which is the 20% cut the info panel
			// text states.
			Assert.Equal(1000, UpgradeTimeAndPrice.Instance.GetStandUpgradePrice(1));
			Tap(kite);
			GameRun.Seconds(1);

			Assert.Equal(800, UpgradeTimeAndPrice.Instance.GetStandUpgradePrice(1));
			Assert.True(PowerupBonuses.Instance.kitePanel.activeSelf);
			// After one second of the five-minute bonus the timer must read 4:5x.
			Assert.StartsWith("4:5", PowerupBonuses.Instance.kitePanelTimeLeft.text);

			PowerupBonuses.Instance.ShowKiteInformationPanel();
			PowerupInfoPanel info = null;
			// Keeps the last child of panelsContainer that has a PowerupInfoPanel; the ?? keeps an
			// earlier find when a later child has none.
			foreach (Transform child in PowerupBonuses.Instance.panelsContainer)
				info = child.gameObject.GetComponents<PowerupInfoPanel>().FirstOrDefault() ?? info;
			Assert.Equal("Budowa i ulepszenia tańsze o 20%", info.bonus.text);
			// The icon's sprite is named like the powerup's id.
			Assert.Equal("Kite cheaper buildings", info.currentIcon.sprite.name);
		}
		finally
		{
			EndPowerups();
		}
	}

	[Fact]
	public void RunningRoeBonusSurvivesRestartAndTimeAwayCountsAgainstIt()
	{
		StartWithQuickPowerups();
		try
		{
			RoePowerup roe = WaitFor<RoePowerup>("Roe more expensive cars");
			Tap(roe);
			GameRun.Frames(1);
			// The roe bonus raises a 1000 price to 1250, a 25% rise.
			Assert.Equal(1250, CarSeller.Instance.GetCarOrSubassemblyPrice(1000));
			// Real time is let pass so the bonus's time left is no longer a whole number before it
			// is saved.
			Thread.Sleep(1100);
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("pl-PL"); // the time left is saved on a device writing 299,7
			// One frame under pl-PL saves the time left with a decimal comma; the culture is
			// restored in finally so no other code runs under it.
			try { GameRun.Frames(1); }
			finally { CultureInfo.CurrentCulture = culture; }

			// After a 20 s absence the bonus, the 1250 price and the timer must all have been read
			// back from that comma-written value.
			Away(TimeSpan.FromSeconds(20));
			Assert.True(PowerupBonuses.roeBonusIsActive);
			Assert.Equal(1250, CarSeller.Instance.GetCarOrSubassemblyPrice(1000));
			Assert.StartsWith("4:5", PowerupBonuses.Instance.roePanelTimeLeft.text);
			// and the offline model gets it
			Production_line.OfflineIncome.EarningPowerUp earning = Assert.IsType<Production_line.OfflineIncome.EarningPowerUp>(Assert.Single(PowerupsController.Instance.GetPowerUps()));
			Assert.Equal(0.25m, earning.GetEarningBonus());

			// two hours away end the five-minute bonus
			Away(TimeSpan.FromHours(2));
			// Five seconds after the restart the flag, the panel and the base price of 1000 must
			// all be back to their states without the bonus.
			GameRun.Seconds(5);
			Assert.False(PowerupBonuses.roeBonusIsActive);
			Assert.False(PowerupBonuses.Instance.roePanel.activeSelf);
			Assert.Equal(1000, CarSeller.Instance.GetCarOrSubassemblyPrice(1000));
		}
		finally
		{
			EndPowerups();
		}
	}

	[Fact]
	public void ShortAbsenceGivesNoPanelAndLongOneShowsTheTimeAway()
	{
		GameRun.NewPlayer();
		Away(TimeSpan.FromSeconds(20));
		// Twenty seconds away is short enough that no offline-income panel appears within 3 s.
		GameRun.Seconds(3);
		Assert.False(PanelManager.Instance.IsPanelVisible(Panel.OfflineIncome));

		Away(new TimeSpan(2, 5, 0));
		GameRun.Seconds(3);
		Assert.True(PanelManager.Instance.IsPanelVisible(Panel.OfflineIncome));
		// The last direct child with the instantiated container's name is used; the digits sit
		// under its time container.
		Transform time = null;
		foreach (Transform child in OfflineIncomePanel.Instance.transform)
			if (child.name == "Panel container(Clone)")
				time = child.Find("Container/Offline time container/Time container");
		// The four digit texts read in order give hours then minutes, so 2 h 5 min reads "0205".
		Assert.Equal("0205", string.Concat(new[] { "Hour 1", "Hour 2", "Minute 1", "Minute 2" }.Select(d => time.Find(d + "/Text").GetComponent<TMPro.TextMeshProUGUI>().text)));

		// nothing was sold: no take buttons, the panel is closed
		GameRun.Seconds(2);
		Assert.False(OfflinePanel().Find("Buttons container/Take").gameObject.activeSelf);
		Assert.False(OfflinePanel().Find("Buttons container/Take x2").gameObject.activeSelf);
		// onClick.Invoke runs the Close button's listeners as a click would; two frames follow
		// before the panel's visibility is checked.
		OfflinePanel().Find("Buttons container/Close").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		GameRun.Frames(2);
		Assert.False(PanelManager.Instance.IsPanelVisible(Panel.OfflineIncome));
	}

	// cars made on the line, driven to their parking spots
	static void ParkCars(int count)
	{
		// Each car is of the model being made, with idealPoints 3, the value behind the 3200 price
		// the sale tests expect.
		for (int i = 0; i < count; i++)
			Parking.Instance.CreateParkingCar(new SubassemblyData { carInformation = Production.Instance.currentlyManufacturedCar, idealPoints = 3 });
		// Waits up to 400 game seconds, stopping as soon as no car in the parking is in any state
		// but Parked.
		for (int t = 0; t < 400 && Parking.Instance.parkingCars.Any(c => c.state != ParkingCarState.Parked); t++)
			GameRun.Seconds(1);
		// Checks every car in the parking, including ones there before this call.
		Assert.All(Parking.Instance.parkingCars, c => Assert.Equal(ParkingCarState.Parked, c.state));
	}

	static Transform OfflinePanel()
	{
		Transform panel = null;
		// The last matching child wins; if the panel was never instantiated, panel stays null and
		// Find throws.
		foreach (Transform child in OfflineIncomePanel.Instance.transform)
			if (child.name == "Panel container(Clone)")
				panel = child;
		return panel.Find("Container");
	}

	// an amount as the panel shows it: three digits, the dot between the last two if it's on, the suffix
	static string Amount(string container)
	{
		Transform amount = OfflinePanel().Find(container + "/Amount container");
		// The three digit texts are joined in order, Amount 1 to Amount 3.
		string digits = string.Concat(new[] { 1, 2, 3 }.Select(i => amount.Find("Amount " + i + "/Text").GetComponent<TMPro.TextMeshProUGUI>().text));
		// With the dot on, digits "032" and suffix "K" give "03.2K". Wages of 45 compare as "045",
		// which needs the dot off and an empty suffix.
		return (amount.Find("Dot").gameObject.activeSelf ? digits.Insert(2, ".") : digits) + amount.Find("Suffix").GetComponent<TMPro.TextMeshProUGUI>().text;
	}

	static long Achievement(AchievementType type)
	{
		// First throws when the save has no achievement of that type.
		return Achievements.Instance.data.achievements.First(a => a.type == type).amount;
	}

	[Fact]
	public void TimeAwaySellsTheParkedCarsAndTakePaysTheIncomeLessTheWages()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		ProductionController.Instance.GetStand(1).StartBuilding();
		GameRun.Seconds(6);
		// One worker with the name "rama" is hired on the current shift, so there are wages to pay
		// for the time away.
		GameRun.Hire("rama", ProductionController.Instance.shift);
		ParkCars(3);
		// The count is taken once all cars are parked; each is expected to sell while away.
		int parked = Parking.Instance.parkingCars.Count;
		// The salary achievement's amount before leaving is the baseline for the wages paid for
		// the time away.
		long paidWages = Achievement(AchievementType.SPENT_ON_SALARY);

		Away(TimeSpan.FromHours(2));
		// Money is read right after the restart, before the offline panel is taken, so the Take
		// payout can be isolated.
		ulong money = Player.Instance.money;
		GameRun.Seconds(8);
		// the cars sold while away have left the parking, and the save
		Assert.Empty(Parking.Instance.parkingCars);
		Assert.Contains("\"parkingCars\":[]", SaveGame.GetString("parking"));
		// The salary achievement already includes the offline wages before Take is pressed.
		ulong wages = (ulong)(Achievement(AchievementType.SPENT_ON_SALARY) - paidWages);
		// Wages of 1 to 999 fit the panel's three digits with no dot or suffix, which the D3
		// comparison relies on.
		Assert.InRange(wages, 1UL, 999UL);
		Assert.Equal(wages.ToString("D3"), Amount("Employee remuneration container"));
		// a car the seller was busy with may be sold in the game instead
		int soldInGame = Player.Instance.money > money ? 1 : 0;
		money = Player.Instance.money;

		OfflinePanel().Find("Buttons container/Take").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		GameRun.Frames(2);
		// a car of the first model with three ideal parts sells for 3200 in the offline model
		Assert.Equal(money + 3200UL * (ulong)(parked - soldInGame) - wages, Player.Instance.money);
		Assert.False(PanelManager.Instance.IsPanelVisible(Panel.OfflineIncome));
	}

	[Fact]
	public void WagesForMoreThanAGameDayAwayArePaidOnceByTheOfflinePanel()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		ProductionController.Instance.GetStand(1).StartBuilding();
		GameRun.Seconds(6);
		// Hires one worker on shift 0 and one on shift 1, so seven hours away cover more than one
		// shift's wages.
		foreach (int shift in new[] { 0, 1 })
			GameRun.Hire("rama", shift);
		Assert.Equal(2, HumanResources.data.employedWorkers.Count);
		ParkCars(1);
		long paidWages = Achievement(AchievementType.SPENT_ON_SALARY);

		Away(TimeSpan.FromHours(7));
		GameRun.Seconds(8);
		ulong wages = (ulong)(Achievement(AchievementType.SPENT_ON_SALARY) - paidWages);
		Assert.Equal(wages.ToString("D3"), Amount("Employee remuneration container"));
		ulong money = Player.Instance.money;
		OfflinePanel().Find("Buttons container/Take").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		GameRun.Seconds(12);
		// Twelve seconds after Take the salary achievement has not grown again: the wages of the
		// time away are recorded once.
		Assert.Equal(wages, (ulong)(Achievement(AchievementType.SPENT_ON_SALARY) - paidWages));
		// One parked car sells for 3200 and Take pays that less the wages shown on the panel.
		Assert.Equal(money + 3200UL - wages, Player.Instance.money);

		// a game day played after it is paid
		money = Player.Instance.money;
		// A whole game day after the absence charges the sum of every employed worker's Wages().
		Testing.Instance.AddDay();
		GameRun.Frames(2);
		Assert.Equal(money - (ulong)HumanResources.data.employedWorkers.Sum(w => w.Wages()), Player.Instance.money);
	}

	[Fact]
	public void TakeTwiceShowsAnAdAndPaysDouble()
	{
		GameRun.NewPlayer();
		ParkCars(1);
		Away(TimeSpan.FromHours(2));
		ulong money = Player.Instance.money;
		GameRun.Seconds(8);
		// One car of 3200 shows in the total as "03.2K".
		Assert.Equal("03.2K", Amount("In total container"));
		UnityEngine.UI.Button twice = OfflinePanel().Find("Buttons container/Take x2").GetComponent<UnityEngine.UI.Button>();
		Assert.True(twice.interactable);

		List<string> logged = new List<string>();
		// Log messages are collected in a list to check that the ad was shown.
		Application.LogCallback log = (message, stack, type) => logged.Add(message);
		Application.logMessageReceived += log;
		try
		{
			twice.onClick.Invoke();
			GameRun.Frames(2);
		}
		finally
		{
			// The handler is removed in finally so the callback does not outlive the test.
			Application.logMessageReceived -= log;
		}
		// No worker was hired, so no wages are subtracted: twice the 3200 is paid.
		Assert.Equal(money + 6400, Player.Instance.money);
		Assert.Contains(logged, m => m.StartsWith("Advertisement shown"));
		Assert.False(PanelManager.Instance.IsPanelVisible(Panel.OfflineIncome));
	}

	[Fact]
	public void TimeAwayEndsTheBuildingAndUpgradesOfStandsStorehouseAndParking()
	{
		GameRun.NewPlayer();
		Player.AddMoney(100000);
		Stand first = ProductionController.Instance.GetStand(1);
		first.StartBuilding();
		GameRun.Seconds(6);
		// The stand's upgrade can only start after the 6 s of its building have passed.
		first.StartUpgrading();
		ProductionController.Instance.GetStand(2).StartBuilding();
		Storehouse.Instance.StartUpgrading();
		Parking.Instance.StartUpgrading();
		// Two frames let the four started timers run before the save is committed by Away.
		GameRun.Frames(2);

		Away(TimeSpan.FromHours(1));
		GameRun.Seconds(5);
		// An hour away finishes all four timers: stand 1, the storehouse and the parking reach
		// level 1 and stand 2 is built.
		Assert.Equal(1, ProductionController.Instance.GetStand(1).level);
		Assert.True(ProductionController.Instance.GetStand(2).WasBuilt());
		Assert.Equal(1, Storehouse.Instance.level);
		Assert.Equal(1, Parking.Instance.level);
	}

	[Fact]
	public void AShortAbsenceEndsTheTimersItCoversAtOnceAndShortensTheOthers()
	{
		GameRun.NewPlayer();
		Player.AddMoney(100000);
		Stand first = ProductionController.Instance.GetStand(1);
		first.StartBuilding();
		GameRun.Seconds(6);
		first.StartUpgrading(); // 180 s
		Parking.Instance.StartUpgrading(); // 120 s
		GameRun.Frames(2);

		// 150 s away covers the parking's 120 s, so its upgrade ends at once, and leaves about 30
		// s of the stand's 180 s.
		Away(TimeSpan.FromSeconds(150));
		GameRun.Seconds(1);
		Assert.Equal(1, Parking.Instance.level);
		GameRun.Seconds(3);
		first = ProductionController.Instance.GetStand(1);
		// After about four more seconds in game, the 30 s left on the stand's upgrade must have
		// dropped into 20 to 30.
		Assert.InRange(first.UpgradingTimeLeft(), 20f, 30f);
	}

	// the five stands built, raw materials for that many cars bought, a car parked: the line works while the player is away
	static void LineWithMaterials(int cars)
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		GameRun.BuildAllStands();
		for (int i = 1; i <= 5; i++)
			Storehouse.Instance.AddRawMaterialsToStand(i, cars, 0);
		ParkCars(1);
	}

	[Fact]
	public void TimeAwayMakesCarsOnceAStandsUpgradeHasEnded()
	{
		LineWithMaterials(10);
		ProductionController.Instance.GetStand(1).StartUpgrading();
		GameRun.Frames(2);

		Away(TimeSpan.FromHours(5));
		GameRun.Seconds(8);
		Assert.Equal(1, ProductionController.Instance.GetStand(1).level);
		// Stand 1 is unusable until its upgrade ends, and materials for 10 cars cap the count, so
		// 9 or 10 units are allowed.
		Assert.InRange(ProductionController.Instance.GetStand(1).unitsProduced, 9, 10);
	}

	[Fact]
	public void WorkersOnEveryShiftMakeTheCarsAwayAtTheirShiftsSpeed()
	{
		LineWithMaterials(100);
		foreach (int shift in new[] { 0, 1, 2 })
			GameRun.Hire("rama", shift).characteristics.speed = 20;
		// The changed speeds are saved so that Away's restart loads them.
		HumanResources.Save();
		// Units are counted from here, so only those made while away are compared.
		int units = ProductionController.Instance.GetStand(1).unitsProduced;

		Away(TimeSpan.FromMinutes(30));
		GameRun.Seconds(8);
		// the fastest shift makes a car in 100 s of the model's time, not in 240 s
		Assert.InRange(ProductionController.Instance.GetStand(1).unitsProduced - units, 70, 73);
	}

	[Fact]
	public void TimeAwayIsCountedWhenTheOfflineModelCannotBeSetUp()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		Away(TimeSpan.FromHours(2));
		// a raw material that has not joined the storehouse
		Storehouse.Instance.rawMaterials.Remove(4);
		// GameRun.Errors collects the errors logged while the 8 s run; none may be logged.
		List<string> errors = GameRun.Errors(() => GameRun.Seconds(8));

		Assert.Empty(errors);
		// The player's game time has moved past the compared moment, so the time away was still
		// counted.
		Assert.True(Player.Instance.dateTime > new DateTime(2026, 12, 10, 12, 0, 0));
	}

	[Fact]
	public void InTheSpeedUpANewSubassemblyStillWaitsForItsPreparation()
	{
		GameRun.NewPlayer();
		ProductionController.Instance.GetStand(1).StartBuilding();
		GameRun.Seconds(6);
		// timeScale is static, so it is set back to 1 in finally.
		OfflineIncomeManager.timeScale = 2;
		try
		{
			Storehouse.Instance.AddRawMaterialsToStand(1, 1, 0);
			GameRun.Frames(2);
			// Two frames after the material arrives there is still no subassembly; after 2 s there
			// is exactly one.
			Assert.Empty(Subassemblies.Instance.data.subassemblies);
			GameRun.Seconds(2);
			Assert.Single(Subassemblies.Instance.data.subassemblies);
		}
		finally
		{
			OfflineIncomeManager.timeScale = 1;
		}
	}

	[Fact]
	public void FiveHoursAwayBeforeNoonAreFiveHoursOfTheMorningShift()
	{
		GameRun.NewPlayer();
		Production_line.OfflineIncome.OfflineIncome income = Production_line.OfflineIncome.OfflineIncome.Instance;
		// The model is run directly, without GameRun, with multiplySeconds switched off.
		income.multiplySeconds = false;
		// An empty configuration with 18000 s (5 × 3600) and a noon timestamp is given, so only
		// the shift split is being tested.
		income.SetConfiguration(Production_line.OfflineIncome.ProductionConfiguration.GetEmptyConfiguration(), 5 * 3600, new DateTime(2026, 12, 10, 12, 0, 0));
		income.IncomeForOfflineTime();
		// All five hours must land in WorkerShift.Morning.
		Assert.Equal(TimeSpan.FromHours(5), income.GetShiftsSpanningTimeOffline()[WorkerShift.Morning]);
	}

	[Fact]
	public void InstantSellRoeSellsTenToThirtyPercentOfTheParkedCars()
	{
		GameRun.NewPlayer();
		ParkCars(8);
		// Testing mode is switched on after the cars are parked, so the roe appears over a full
		// parking.
		PowerupsController.isTestingMode = true;
		try
		{
			RoePowerup roe = WaitFor<RoePowerup>("Roe instant sell");
			List<ParkingCar> parked = Parking.Instance.parkingCars.Where(c => c.state == ParkingCarState.Parked).ToList();
			int total = Parking.Instance.parkingCars.Count;
			// Cars the seller is already handling are left out of the ones the range is checked
			// on.
			List<ParkingCar> others = parked.Where(c => !CarSeller.Instance.IsCurrentlySellingCar(c)).ToList();
			ulong money = Player.Instance.money;
			Tap(roe);
			GameRun.Seconds(3.5f);

			// A car counts as sold when its reference is null, it is moving away or the parking no
			// longer holds it.
			Func<ParkingCar, bool> sold = c => c == null || c.isMovingAway || !Parking.Instance.parkingCars.Contains(c);
			// Convert.ToInt32 rounds to nearest: with 8 cars the bounds are 0.8 to 1 and 2.4 to 2,
			// so 1 or 2 other cars sell.
			Assert.InRange(others.Count(sold), Convert.ToInt32(0.1 * total), Convert.ToInt32(0.3 * total));
			// Money grows by the prices of every sold car among those parked, including one the
			// seller may have been busy with.
			Assert.Equal(money + (ulong)parked.Where(sold).Sum(c => c.data.price), Player.Instance.money);
		}
		finally
		{
			EndPowerups();
		}
	}
}
