/*
 * Tests for the production line: building and upgrading stands, the storehouse and the parking,
 * buying materials, making parts by taps, car research and upgrades, repairs, era changes, task
 * and achievement counts, car sales and what survives GameRun.Restart. Each test starts from
 * GameRun.NewPlayer and mostly presses the same buttons a player would, found by name in
 * instantiated panel prefabs through Shown. Game time is advanced with GameRun.Frames or
 * GameRun.Seconds, and results are checked on the game objects, on money and crystals and on the
 * JSON strings SaveGame.GetString returns. Helpers at the end build stands, make cars and wait for
 * parking.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Production_line.OfflineIncome;
using Xunit;

public class ProductionLineTests
{
	[Fact]
	public void BuildingAStandTakesTheMoneyRunsTheTimerAndRevealsTheNextStand()
	{
		GameRun.NewPlayer();
		Stand first = ProductionController.Instance.GetStand(1);
		Assert.Equal(StandState.Available, first.state);
		ulong money = Player.Instance.money;

		// The button must be interactable, since the new player's money covers the build.
		Button construct = ShowBuildPanel(first).Find("Construct button").GetComponent<Button>();
		Assert.True(construct.interactable);
		construct.onClick.Invoke();
		GameRun.Frames(2);
		// Only the building price is taken, and the stand is in Building straight after.
		Assert.Equal(money - (ulong)first.buildingPrice, Player.Instance.money);
		Assert.Equal(StandState.Building, first.state);

		// One second past the build time makes sure the timer has ended.
		GameRun.Seconds(first.finalBuildingTimeInSeconds + 1);
		Assert.True(first.WasBuilt());
		// Only the next stand becomes Available; stand 3 stays Hidden until stand 2 is built.
		Assert.Equal(StandState.Available, ProductionController.Instance.GetStand(2).state);
		Assert.Equal(StandState.Hidden, ProductionController.Instance.GetStand(3).state);
		// The save records that no build is running any more.
		Assert.Contains("\"buildingInProgress\":false", SaveGame.GetString("productionController"));

		// without raw materials the stand waits
		GameRun.Seconds(10);
		Assert.Equal(StandState.NoMaterials, first.state);
		Assert.Null(first.subassembly);
		Assert.Empty(Subassemblies.Instance.data.subassemblies);
	}

	[Fact]
	public void ABuildIsCutByAnAdAndSkippedForCrystals()
	{
		GameRun.NewPlayer();
		Stand first = ProductionController.Instance.GetStand(1);
		ShowBuildPanel(first).Find("Construct button").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		// Shown asserts the timer prefab is on screen, so the ad and crystal buttons are there.
		Transform timer = Shown(first.appearance.timer.transform, "Build or upgrade timer");

		float passed = first.buildingTimePassed;
		// The ad's cut is applied with no frame run, so the change in time passed is immediate.
		timer.Find("Reduce by 45% button").GetComponent<Button>().onClick.Invoke();
		// The time passed must grow by 44% to 46% of the full build time.
		Assert.InRange(first.buildingTimePassed - passed, 0.44f * first.finalBuildingTimeInSeconds, 0.46f * first.finalBuildingTimeInSeconds);

		long crystals = Player.Instance.crystals;
		timer.Find("Skip currency button").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		// Skipping costs crystals and ends the build at once.
		Assert.True(Player.Instance.crystals < crystals);
		Assert.True(first.WasBuilt());
	}

	[Fact]
	public void WithoutEnoughMoneyTheBuildButtonIsDisabled()
	{
		GameRun.NewPlayer();
		Stand first = ProductionController.Instance.GetStand(1);
		// Leaves the player one short of the price: money 5000 and price 1000 subtract 4001,
		// leaving 999.
		Player.SubtractMoney(Convert.ToUInt64(Player.Instance.money - (ulong)first.buildingPrice + 1));
		// The button is disabled and the stand stays Available.
		Assert.False(ShowBuildPanel(first).Find("Construct button").GetComponent<Button>().interactable);
		Assert.Equal(StandState.Available, first.state);
	}

	[Fact]
	public void BoughtMaterialsGoToTheStorehouseAndTapsWorkThePartAtTheStand()
	{
		GameRun.NewPlayer();
		Stand first = BuildFirstStand();
		ulong money = Player.Instance.money;

		RawMaterials.Instance.ShowPanel(true);
		GameRun.Frames(1);
		Transform material = Shown(RawMaterials.Instance.transform, "Panel container").Find("Scroll rect/Mask/Content").GetChild(0).Find("Can buy or sell raw material");
		// Two buys and one sale of the first material in the list leave one unit.
		material.Find("Buttons/Buy").GetComponent<Button>().onClick.Invoke();
		material.Find("Buttons/Buy").GetComponent<Button>().onClick.Invoke();
		material.Find("Buttons/Sell").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(1);
		RawMaterial bought = Storehouse.Instance.rawMaterials[0];
		// A sale refunds 35% of the price, rounded: with price 100, two buys and a sale cost 200
		// minus 35, so 165.
		Assert.Equal(money - 2 * (ulong)bought.price + (ulong)Mathf.RoundToInt(bought.price * 0.35f), Player.Instance.money);
		Assert.Equal(1, Storehouse.Instance.GetMaterialsOnStand(1));
		// The one unit is saved as materials for stand 1.
		Assert.Contains("\"rawMaterials\":{\"1\":1}", SaveGame.GetString("storehouse"));

		// Fifteen seconds let the stand take the material and start a part.
		GameRun.Seconds(15);
		Assert.Equal(StandState.Production, first.state);
		Assert.Equal(0, Storehouse.Instance.GetMaterialsOnStand(1));
		Subassembly part = first.subassembly;
		// Taps stop as soon as the part's upgradeLevel reaches 1, or after 100 taps.
		for (int i = 0; i < 100 && part.upgradeLevel < 1; i++)
			first.TapByPlayer();
		Assert.Equal(1, part.upgradeLevel);
		// Finishing that part counts as the stand's first unit.
		Assert.Equal(1, first.unitsProduced);
	}

	[Fact]
	public void UpgradingAStandRaisesItsLevelAccuracyAndDurability()
	{
		GameRun.NewPlayer();
		Stand first = BuildFirstStand();
		Player.AddMoney(1000000);
		ulong money = Player.Instance.money;
		// The values before the upgrade are kept to check the increments.
		int accuracy = first.accuracy, durability = first.durablityMin;

		BuildOrUpgradeStandPanel panel = UnityEngine.Object.FindObjectOfType<BuildOrUpgradeStandPanel>();
		panel.ShowUpgradePanel(first);
		GameRun.Frames(1);
		Shown(panel.transform, "Upgrade stand").Find("Upgrade button").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(1);
		// Only the upgrade price is taken, and the stand is in Upgrading straight after.
		Assert.Equal(money - (ulong)first.upgradingPrice, Player.Instance.money);
		Assert.Equal(StandState.Upgrading, first.state);

		GameRun.Seconds(first.upgradingTimeInSeconds + 1);
		Assert.Equal(1, first.level);
		// An upgrade adds accuracyAddedAfterUpgrade and durabilityMinAddedAfterUpgrade to the
		// values before it.
		Assert.Equal(accuracy + first.accuracyAddedAfterUpgrade, first.accuracy);
		Assert.Equal(durability + first.durabilityMinAddedAfterUpgrade, first.durablityMin);
		Assert.NotEqual(StandState.Upgrading, first.state);
	}

	[Fact]
	public void TheStorehouseUpgradeIsSkippedForCrystalsAndTheParkingsIsCutByAnAd()
	{
		GameRun.NewPlayer();
		Player.AddMoney(1000000);
		UpgradeParkingOrStorehouse panel = UnityEngine.Object.FindObjectOfType<UpgradeParkingOrStorehouse>();
		// The capacity and the spot count before the upgrades are the baselines.
		int capacity = Storehouse.Instance.capacity, spots = Parking.Instance.parkingSpotsNumber;

		ulong money = Player.Instance.money;
		panel.ShowUpgradeStorehousePanel();
		GameRun.Frames(1);
		Shown(panel.transform, "Upgrade storehouse").Find("Upgrade button").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		Assert.Equal(money - (ulong)Storehouse.Instance.upgradingPrice, Player.Instance.money);
		long crystals = Player.Instance.crystals;
		// The storehouse's timer is skipped for crystals at once, without waiting out its time.
		Shown(Storehouse.Instance.appearance.timer.transform, "Build or upgrade timer").Find("Skip currency button").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		Assert.True(Player.Instance.crystals < crystals);
		Assert.Equal(1, Storehouse.Instance.level);
		Assert.True(Storehouse.Instance.capacity > capacity);
		// The new level is in the storehouse's save.
		Assert.Contains("\"level\":1", SaveGame.GetString("storehouse"));

		panel.ShowUpgradeParkingPanel();
		GameRun.Frames(1);
		Shown(panel.transform, "Upgrade parking").Find("Upgrade button").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		Assert.True(Parking.Instance.upgradingInProgress);
		// The time left before the ad is the baseline for its cut.
		float left = Parking.Instance.UpgradingTimeLeft();
		Shown(Parking.Instance.appearance.timer.transform, "Build or upgrade timer").Find("Reduce by 45% button").GetComponent<Button>().onClick.Invoke();
		// The cut must be 44% to 46% of the full upgrade time, with 0.2 s more allowed on the
		// upper bound.
		Assert.InRange(left - Parking.Instance.UpgradingTimeLeft(), 0.44f * Parking.Instance.upgradingTimeInSeconds, 0.46f * Parking.Instance.upgradingTimeInSeconds + 0.2f);
		// Waits out the rest of the upgrade plus one second.
		GameRun.Seconds(Parking.Instance.UpgradingTimeLeft() + 1);
		Assert.Equal(1, Parking.Instance.level);
		// Each parking upgrade adds spotsAddedAfterEachUpgrade spots.
		Assert.Equal(spots + Parking.Instance.spotsAddedAfterEachUpgrade, Parking.Instance.parkingSpotsNumber);
	}

	[Fact]
	public void AnUpgradeOfADayOrMoreShowsItsHours()
	{
		GameRun.NewPlayer();
		// The level is set directly on the data, with no upgrade run, to reach an upgrade time
		// over a day.
		Parking.Instance.data.level = 29;
		UpgradeParkingOrStorehouse panel = UnityEngine.Object.FindObjectOfType<UpgradeParkingOrStorehouse>();
		panel.ShowUpgradeParkingPanel();
		GameRun.Frames(1);
		// An upgrade time over 24 h is shown in hours, minutes and seconds, not in days.
		Assert.EndsWith("[24h37m27s]", Shown(panel.transform, "Upgrade parking").Find("Upgrade time").GetComponent<TextMeshProUGUI>().text);
	}

	[Fact]
	public void AllFiveStandsBuiltBringTheQualityControlAndCongratulations()
	{
		GameRun.NewPlayer();
		Player.AddMoney(1000000);
		Player.AddCrystals(100);
		for (int n = 1; n <= 5; n++)
		{
			Stand stand = ProductionController.Instance.GetStand(n);
			// Each stand is Available when its turn comes, since building the one before reveals
			// it.
			Assert.Equal(StandState.Available, stand.state);
			// Quality control stays hidden while any stand is unbuilt.
			Assert.False(ProductionController.Instance.qualityControl.activeSelf);
			ShowBuildPanel(stand).Find("Construct button").GetComponent<Button>().onClick.Invoke();
			GameRun.Frames(2);
			// The build time is skipped for crystals, from the 100 given above.
			Shown(stand.appearance.timer.transform, "Build or upgrade timer").Find("Skip currency button").GetComponent<Button>().onClick.Invoke();
			GameRun.Frames(2);
		}
		// Once all five stands are built, quality control and the congratulations panel show and
		// the save records it.
		Assert.True(ProductionController.Instance.qualityControl.activeSelf);
		Assert.True(PanelManager.Instance.IsPanelVisible(Panel.Congratulations));
		Assert.Contains("\"allStandsWereBuilt\":true", SaveGame.GetString("productionController"));
		// The save is in era 1 after the whole line is built.
		Assert.Contains("\"era\":1", SaveGame.GetString("era"));
	}

	[Fact]
	public void ACarMadeOnTheWholeLineIsParkedAndSold()
	{
		GameRun.NewPlayer();
		BuildTheWholeLine();
		for (int n = 1; n <= 5; n++)
			Storehouse.Instance.AddRawMaterialsToStand(n, 1, Storehouse.Instance.GetPriceForBuyingMaterials(n, 1));

		// Every stand is tapped each frame, for at most 600 frames, until a car reaches the
		// parking.
		for (int i = 0; i < 600 && Parking.Instance.parkingCars.Count == 0; i++)
		{
			foreach (Stand stand in ProductionController.Instance.stands)
				stand.TapByPlayer();
			GameRun.Frames(1);
		}
		Assert.Single(Parking.Instance.parkingCars);
		ParkingCar car = Parking.Instance.parkingCars[0];
		// The failure message shows the whole parking save.
		Assert.True(SaveGame.GetString("parking").Contains("\"parkingCars\":[{"), SaveGame.GetString("parking"));

		ulong money = Player.Instance.money;
		// The seller is sped up each frame, for at most 3000 frames, until the car waits to leave,
		// drives away or the parking is empty.
		for (int i = 0; i < 3000 && Parking.Instance.parkingCars.Count > 0 && car.state != ParkingCarState.WaitingToLeave && !car.isMovingAway; i++)
		{
			CarSeller.Instance.SpeedUp();
			GameRun.Frames(1);
		}
		GameRun.Frames(2);
		// The sale pays the seller's price for the car's price, not the raw price.
		Assert.Equal(money + (ulong)CarSeller.Instance.GetCarOrSubassemblyPrice(car.price), Player.Instance.money);
	}

	[Fact]
	public void ACarModelIsResearchedChosenForProductionAndUpgraded()
	{
		GameRun.NewPlayer();
		Player.AddMoney(10000000);
		// The sedan is the car with index 1, the same index as its container and development
		// entries.
		CarInformation sedan = Production.Instance.cars[1];
		ulong money = Player.Instance.money;
		// The instant income before research is the baseline the developed model must beat.
		long income = Bonuses.Instance.GetIncome(3);

		ProductionPanel.Instance.ShowAllCarsPanel(false);
		GameRun.Frames(1);
		CarContainer(1).Find("Development available/Develop button").GetComponent<Button>().onClick.Invoke();
		// The development price table is in millions: a value of 0.5 costs 500000.
		long price = Convert.ToInt64(Production.Instance.priceOfDevelopment[1] * 1000000f);
		Assert.Equal(money - (ulong)price, Player.Instance.money);
		// The end of development is saved under the car's id 1.
		Assert.Contains("\"endOfDevelopment\":{\"1\"", SaveGame.GetString("production"));

		Engine.RunFrames((int)(Production.Instance.timeOfDevelopment[1] * 36f) + 2, 100f); // the half hour of the research
		Assert.Equal(CarStatus.Developed, sedan.carStatus);
		Assert.True(Bonuses.Instance.GetIncome(3) > income, "the instant income is the dearest developed model's");
		CarContainer(1).Find("Developed/Buttons/Manufactured").GetComponent<Button>().onClick.Invoke();
		// Choosing the car for production sets stand 1's material need from Car.CarTable.
		Assert.Same(sedan, Production.Instance.currentlyManufacturedCar);
		Assert.Equal(Car.CarTable[CarType.Sedan][CarParams.FirstResource], ProductionController.Instance.GetStand(1).materialsRequiredToBuildSubassembly);
		Assert.Contains("\"currentlyManufacturedCarId\":1", SaveGame.GetString("production"));

		CarContainer(1).Find("Developed/Buttons/Upgrades").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(1);
		long maxPrice = sedan.MaxPrice();
		money = Player.Instance.money;
		Shown(ProductionPanel.Instance.transform, "Upgrades of car").Find("Car value/Upgrade").GetComponent<Button>().onClick.Invoke();
		// One car value upgrade raises its level to 1 and its MaxPrice.
		Assert.Equal(1, sedan.carValueLevel);
		Assert.Equal(money - (ulong)Production.Instance.GetPriceOfUpgrade(sedan, 0), Player.Instance.money);
		Assert.True(sedan.MaxPrice() > maxPrice);
	}

	[Fact]
	public void ProjectDevelopmentRaisesTheCarsMinPriceAndConstructionTimeCutsThePartsTaps()
	{
		GameRun.NewPlayer();
		Player.AddMoney(10000000);
		Stand first = BuildFirstStand();
		CarInformation car = Production.Instance.currentlyManufacturedCar;
		// The MinPrice and taps before the upgrades are the baselines.
		long minPrice = car.MinPrice();
		int taps = car.features[CarParams.Taps];

		ProductionPanel.Instance.ShowUpgradesOfCarPanel(car);
		GameRun.Frames(1);
		ulong money = Player.Instance.money;
		Shown(ProductionPanel.Instance.transform, "Upgrades of car").Find("Project development/Upgrade").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(1);
		// Project development is charged GetPriceOfUpgrade(car, 0).
		Assert.Equal(money - (ulong)Production.Instance.GetPriceOfUpgrade(car, 0), Player.Instance.money);
		Shown(ProductionPanel.Instance.transform, "Upgrades of car").Find("Car construction time/Upgrade").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(1);
		Assert.Equal(1, car.projectDevelopmentLevel);
		// Both upgrades reach level 1 and the construction time level is saved.
		Assert.Equal(1, car.carConstructionTimeLevel);
		Assert.True(car.MinPrice() > minPrice);
		Assert.Contains("\"carConstructionTimeLevel\":1", SaveGame.GetString("production"));

		// The part starts after the upgrades, so it uses the reduced tap count.
		Storehouse.Instance.AddRawMaterialsToStand(1, 1, Storehouse.Instance.GetPriceForBuyingMaterials(1, 1));
		GameRun.Seconds(15);
		Assert.NotNull(first.subassembly);
		// Taps needed are the base taps cut by upgradeOfCarPercentForLevel, rounded: 20 taps and
		// 10% give 18.
		Assert.Equal(Convert.ToInt32(taps * (1f - Production.Instance.upgradeOfCarPercentForLevel / 100f)), first.productionTapsNeeded);
		Assert.True(first.productionTapsNeeded < taps);
	}

	static Transform CarContainer(int id)
	{
		// The child index is taken as the car's id, so the order of the content's children must
		// follow car ids.
		return Shown(ProductionPanel.Instance.transform, "All cars").Find("Mask/Content").GetChild(id);
	}

	[Fact]
	public void AWornStandIsRepairedByTaps()
	{
		GameRun.NewPlayer();
		Stand first = BuildFirstStand();
		// The units produced are set to the maximum durability before breaking the stand by hand.
		first.data.unitsProduced = first.durabilityMax;
		first.ChangeState(StandState.Broken);
		GameRun.Frames(1);

		// One repair less than clicksToRepair leaves the stand Broken.
		for (int i = 1; i < first.clicksToRepair; i++)
			first.Repair();
		Assert.Equal(StandState.Broken, first.state);
		first.Repair();
		// The last repair resets the units to 0, puts the stand in NoMaterials, hides the repair
		// button and saves it.
		Assert.Equal(0, first.unitsProduced);
		Assert.Equal(StandState.NoMaterials, first.state);
		Assert.False(first.appearance.repairButton.activeSelf);
		Assert.Contains("\"unitsProduced\":0", SaveGame.GetString("productionController"));
	}

	[Fact]
	public void TheEraAdvancesWhenTheStandsAndTheStorehouseReachTheirLevels()
	{
		GameRun.NewPlayer();
		GameRun.BuildAllStands();
		Assert.Contains("\"era\":1", SaveGame.GetString("era"));
		foreach (Stand stand in ProductionController.Instance.stands)
			stand.data.level = 4;
		Stand last = ProductionController.Instance.GetStand(5);
		last.data.level = 3;
		Storehouse.Instance.data.level = 8;

		UpgradeStand(last);
		// Bringing the last stand to 4 alone leaves the era at 1.
		Assert.Equal(4, last.level);
		Assert.Contains("\"era\":1", SaveGame.GetString("era"));

		UpgradeParkingOrStorehouse panel = UnityEngine.Object.FindObjectOfType<UpgradeParkingOrStorehouse>();
		panel.ShowUpgradeStorehousePanel();
		GameRun.Frames(1);
		Shown(panel.transform, "Upgrade storehouse").Find("Upgrade button").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(1);
		Storehouse.Instance.SkipUpgradeTime();
		GameRun.Frames(2);
		Assert.Equal(9, Storehouse.Instance.level);
		// The storehouse reaching level 9 with every stand at 4 moves the era to 2.
		Assert.Contains("\"era\":2", SaveGame.GetString("era"));
	}

	static void UpgradeStand(Stand stand)
	{
		BuildOrUpgradeStandPanel panel = UnityEngine.Object.FindObjectOfType<BuildOrUpgradeStandPanel>();
		panel.ShowUpgradePanel(stand);
		GameRun.Frames(1);
		Shown(panel.transform, "Upgrade stand").Find("Upgrade button").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(1);
		// The upgrade time is skipped directly, without crystals, after the panel has started it.
		stand.SkipUpgradeTime();
		GameRun.Frames(2);
	}

	[Fact]
	public void ThePartAtAStandComesBackToItAfterARestart()
	{
		GameRun.NewPlayer();
		Stand first = BuildFirstStand();
		Storehouse.Instance.AddRawMaterialsToStand(1, 1, Storehouse.Instance.GetPriceForBuyingMaterials(1, 1));
		GameRun.Seconds(15);
		Assert.NotNull(first.subassembly);
		first.TapByPlayer();
		// The taps made before the restart are what the part must come back with.
		int taps = first.productionTaps;

		GameRun.Restart();
		GameRun.Seconds(5);
		first = ProductionController.Instance.GetStand(1);
		// After the restart the part, its state and its taps are restored, and the material is not
		// put back on the stand.
		Assert.NotNull(first.subassembly);
		Assert.Equal(StandState.Production, first.state);
		Assert.Equal(taps, first.productionTaps);
		Assert.Equal(0, Storehouse.Instance.GetMaterialsOnStand(1));
	}

	[Fact]
	public void TheForkliftDrivesBoughtMaterialsToTheStorehouseAndBack()
	{
		GameRun.NewPlayer();
		BuildFirstStand();
		Forklift forklift = Forklift.Instance;
		Vector3 start = forklift.transform.position;

		RawMaterials.Instance.ShowPanel(true);
		GameRun.Frames(1);
		Shown(RawMaterials.Instance.transform, "Panel container").Find("Scroll rect/Mask/Content").GetChild(0).Find("Can buy or sell raw material/Buttons/Buy").GetComponent<Button>().onClick.Invoke();
		// Five frames after buying, the forklift has driven right and its left box is still
		// hidden.
		GameRun.Frames(5);
		Assert.True(forklift.transform.position.x > start.x, "it drives off");
		Assert.False(forklift.leftBox.activeSelf);

		GameRun.Seconds(5);
		// After 5 s the box is left at the storehouse and the carried one is hidden.
		Assert.True(forklift.leftBox.activeSelf, "the box is left at the storehouse");
		Assert.False(forklift.boxcarriedByForklift.activeSelf);
		GameRun.Seconds(6);
		// After 6 s more the forklift is back at its start x, to 3 decimal places, carrying its
		// box again.
		Assert.Equal(start.x, forklift.transform.position.x, 3);
		Assert.False(forklift.leftBox.activeSelf);
		Assert.True(forklift.boxcarriedByForklift.activeSelf);
	}

	[Fact]
	public void ACarFromTheLineCountsForTheChosenTaskAndTheAchievements()
	{
		GameRun.NewPlayer();
		BuildTheWholeLine();
		// each part is made ideally, so the car's quality is known
		foreach (Stand stand in ProductionController.Instance.stands)
			stand.data.accuracy = 100;
		Menu.Instance.TasksButton();
		GameRun.Frames(2);
		// The index of the task offered for the car on the line is its card's child index in the
		// panel.
		int card = Tasks.Instance.tasksToSelectFrom.FindIndex(t => t.carId == Production.Instance.currentlyManufacturedCar.id);
		Assert.True(card >= 0, "a task for the car on the line");
		Shown(TasksPanel.Instance.transform, "Select task").Find("Tasks").GetChild(card).Find("Accept").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		// The BuildCar achievement's amount before the car is the baseline.
		long built = Achievement(AchievementType.BuildCar).amount;

		MakeACar(() => Parking.Instance.parkingCars.Count > 0);
		Assert.Equal(1, Tasks.Instance.numberOfCarsBuilt);
		Assert.Contains("\"numberOfCarsBuilt\":1", SaveGame.GetString("tasks"));
		Assert.Equal(built + 1, Achievement(AchievementType.BuildCar).amount);
		// With accuracy 100 on all five stands, the car gets 5 ideal points and quality control
		// shows "5/5 100%".
		Assert.Equal(5, Parking.Instance.parkingCars[0].data.idealPoints);
		Assert.Equal("5/5 100%", QualityControlStand.Instance.qualityResultText.text);
	}

	[Fact]
	public void AFullParkingKeepsTheCarAtQualityControlTillASpotIsFree()
	{
		GameRun.NewPlayer();
		BuildTheWholeLine();
		// Cars are added until no spot is free, so the parking is full before the car is made.
		while (Parking.Instance.HasFreeParkingSpots())
			Parking.Instance.CreateParkingCar(new SubassemblyData { carInformation = Production.Instance.currentlyManufacturedCar });
		int spots = Parking.Instance.NumberOfParkingSpots();
		Assert.Equal(spots, Parking.Instance.parkingCars.Count);

		// The line is tapped until a car reaches quality control.
		MakeACar(() => !QualityControlStand.Instance.IsEmpty());
		GameRun.Seconds(10);
		// Ten seconds later the car still waits there and the parking count has not changed.
		Assert.False(QualityControlStand.Instance.IsEmpty(), "the car waits at the quality control");
		Assert.Equal(spots, Parking.Instance.parkingCars.Count);

		// the seller sells a parked car: the waiting one takes its spot
		for (int i = 0; i < 1500 && !QualityControlStand.Instance.IsEmpty(); i++)
			GameRun.Frames(1);
		Assert.True(QualityControlStand.Instance.IsEmpty());
		GameRun.Seconds(2);
		// The new car has id spots + 1, after the cars that filled the parking.
		Assert.Contains(Parking.Instance.parkingCars, car => car.id == spots + 1);
		// Counting only cars not moving away, the parking is full again.
		Assert.Equal(spots, Parking.Instance.parkingCars.FindAll(car => !car.isMovingAway).Count);
		Assert.False(Parking.Instance.HasFreeParkingSpots());
	}

	[Fact]
	public void TappingTheParkingProgressbarSpeedsUpTheSale()
	{
		GameRun.NewPlayer();
		Parking.Instance.CreateParkingCar(new SubassemblyData { carInformation = Production.Instance.currentlyManufacturedCar });
		Parked();
		ParkingCar car = Parking.Instance.parkingCars[0];
		ParkingProgressbar bar = Parking.Instance.appearance.parkingProgressbar;
		Assert.True(bar.gameObject.activeSelf);
		// A sale over 30 s leaves room to show that taps shorten it.
		Assert.True(car.sellingTime > 30f);
		long taps = Achievement(AchievementType.Tap).amount;
		ulong money = Player.Instance.money;
		long price = CarSeller.Instance.GetCarOrSubassemblyPrice(car.price);

		int tapped = 0;
		for (; tapped < 100 && Player.Instance.money == money; tapped++)
		{
			// OnMouseDown is not public, so it is called through reflection as Unity would on a
			// click.
			typeof(ParkingProgressbar).GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(bar, null);
			GameRun.Frames(1);
		}
		// Each tap is counted as 0.1 s and the taps in all must come to less than a quarter of the
		// selling time: 40 s allows fewer than 100 taps.
		Assert.True(tapped * 0.1f < car.sellingTime / 4f, "sold in " + tapped + " taps");
		Assert.Equal(money + (ulong)price, Player.Instance.money);
		// Each tap on the bar is counted in the Tap achievement.
		Assert.Equal(taps + tapped, Achievement(AchievementType.Tap).amount);
		// The top bar shows the new money in its displayed format.
		Assert.Contains(DisplayedAmount.GetDisplayedAmount(Player.Instance.money), TopBar.Instance.money.text);
	}

	[Fact]
	public void TheMaintenancePersonFinishesARepairAndGoesOnToTheNextWornStand()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		BuildTheWholeLine();
		Stand first = ProductionController.Instance.GetStand(1), third = ProductionController.Instance.GetStand(3);
		// Stands 1 and 3 are set at their minimum durability so both need maintenance.
		first.data.unitsProduced = first.durablityMin;
		third.data.unitsProduced = third.durablityMin;

		HumanResources.Instance.SelectShift(ProductionController.Instance.shift);
		HumanResources.Instance.RecruitmentDepartment("Konserwator");
		// The first "Konserwator" worker not hired by paying crystals is employed.
		HumanResources.Instance.EmployWorker(HumanResources.Instance.GetWorkersForStandAndShift().Find(w => !w.hiredByPayingCrystals));
		PanelManager.Instance.TryToClosePanel(Panel.RecruitmentDepartment);
		// Waits up to 120 s until stand 3 no longer needs maintenance soon.
		for (int i = 0; i < 120 && third.StandWillSoonRequireMaintenance(); i++)
			GameRun.Seconds(1);
		Assert.Equal(0, first.unitsProduced);
		Assert.Equal(0, third.unitsProduced);
		// Both stands are repaired, and stand 1's repair clicks are back to the full count.
		Assert.Equal(first.clicksToRepair, first.RepairClicksRequired());

		GameRun.Seconds(15);
		Assert.Equal(-4f, MaintenancePerson.Instance.transform.position.y, 3); // back in his office
	}

	[Fact]
	public void AWorkerHiredWhileAPartIsAtHisStandTapsAtHisOwnPace()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		Stand first = BuildFirstStand();
		Storehouse.Instance.AddRawMaterialsToStand(1, 1, Storehouse.Instance.GetPriceForBuyingMaterials(1, 1));
		GameRun.Seconds(15);
		Assert.NotNull(first.subassembly);

		Worker worker = GameRun.Hire(first.standName, ProductionController.Instance.shift);
		// Loyalty is set on the hired worker before his taps are timed.
		worker.perk = Perks.Loyalty;
		int taps = first.productionTaps;
		GameRun.Seconds(5.5f * HumanResources.Instance.GetTimeOfFinishingSingleWork(worker));
		// Five and a half times the single work time allows 4 to 6 taps.
		Assert.InRange(first.productionTaps - taps, 4, 6);
	}

	[Fact]
	public void InTheOfflineSpeedUpAWorkerWaitsOutTheUpgradeOfHisStand()
	{
		GameRun.NewPlayer();
		GameRun.Clock(10);
		Stand first = BuildFirstStand();
		GameRun.Hire(first.standName, ProductionController.Instance.shift);
		// timeScale is static, so it is set back to 1 in finally.
		OfflineIncomeManager.timeScale = 10; // as the offline income's speed-up sets it
		try
		{
			Storehouse.Instance.AddRawMaterialsToStand(1, 1, Storehouse.Instance.GetPriceForBuyingMaterials(1, 1));
			// Waits up to 20 s for the part to reach the stand.
			for (int i = 0; i < 20 && first.subassembly == null; i++)
				GameRun.Seconds(1);
			Assert.NotNull(first.subassembly);
			Player.AddMoney(1000000);
			BuildOrUpgradeStandPanel panel = UnityEngine.Object.FindObjectOfType<BuildOrUpgradeStandPanel>();
			panel.ShowUpgradePanel(first);
			GameRun.Frames(1);
			Shown(panel.transform, "Upgrade stand").Find("Upgrade button").GetComponent<Button>().onClick.Invoke();

			// the worker's wait for the whole part ends while the stand is upgraded; he taps once it is back
			GameRun.Seconds(first.upgradingTimeInSeconds + 1);
			Assert.Equal(1, first.level);
			// After the upgrade the worker needs the full taps times his single work time, plus
			// one second, to finish the part.
			GameRun.Seconds(first.productionTapsNeeded * HumanResources.Instance.GetTimeOfFinishingSingleWork(first.worker) + 1);
			Assert.Equal(1, first.unitsProduced);
		}
		finally { OfflineIncomeManager.timeScale = 1; }
	}

	[Fact]
	public void TheUpgradeBarsOfTheStorehouseAndTheParkingReadTheSameAfterARestart()
	{
		GameRun.NewPlayer();
		Player.AddMoney(1000000);
		Player.AddCrystals(100);
		UpgradeParkingOrStorehouse panel = UnityEngine.Object.FindObjectOfType<UpgradeParkingOrStorehouse>();
		panel.ShowUpgradeStorehousePanel();
		GameRun.Frames(1);
		Shown(panel.transform, "Upgrade storehouse").Find("Upgrade button").GetComponent<Button>().onClick.Invoke();
		Storehouse.Instance.SkipUpgradeTime();
		panel.ShowUpgradeParkingPanel();
		GameRun.Frames(1);
		Shown(panel.transform, "Upgrade parking").Find("Upgrade button").GetComponent<Button>().onClick.Invoke();
		Parking.Instance.SkipUpgradeTime();
		GameRun.Frames(2);
		Assert.Equal(1, Storehouse.Instance.level);
		Assert.Equal(1, Parking.Instance.level);
		// The bars are read after both upgrades end, as the values the restart must keep.
		float storehouse = UpgradeBar(true), parking = UpgradeBar(false);

		GameRun.Restart();
		// After the restart the bars must read the same values loaded from the save.
		Assert.Equal(storehouse, UpgradeBar(true));
		Assert.Equal(parking, UpgradeBar(false));
	}

	// the progressbar of the storehouse's or the parking's upgrade panel
	static float UpgradeBar(bool storehouse)
	{
		UpgradeParkingOrStorehouse panel = UnityEngine.Object.FindObjectOfType<UpgradeParkingOrStorehouse>();
		// Opens the storehouse's panel for true and the parking's for false.
		if (storehouse) panel.ShowUpgradeStorehousePanel(); else panel.ShowUpgradeParkingPanel();
		GameRun.Frames(1);
		float value = Shown(panel.transform, storehouse ? "Upgrade storehouse" : "Upgrade parking").Find("Progressbar").GetComponent<Slider>().value;
		// The panel is closed and two frames run, so the next call opens it again from a closed
		// state.
		PanelManager.Instance.TryToClosePanel(storehouse ? Panel.UpgradeStorehouse : Panel.UpgradeParking);
		GameRun.Frames(2);
		return value;
	}

	[Fact]
	public void ACarParkedBeforeARestartLeavesStraightFromItsSpot()
	{
		GameRun.NewPlayer();
		Parking.Instance.CreateParkingCar(new SubassemblyData { carInformation = Production.Instance.currentlyManufacturedCar });
		Parked();
		// The car is parked when the game restarts.
		GameRun.Restart();
		ParkingCar car = Parking.Instance.parkingCars[0];
		for (int i = 0; i < 3000 && Parking.Instance.parkingCars.Count > 0; i++)
		{
			CarSeller.Instance.SpeedUp();
			GameRun.Frames(1);
			// In no frame may the car head for the "init" waypoint, so it leaves straight from its
			// spot; a null waypoint passes.
			Assert.NotEqual("init", car.targetWaypoint?.id);
		}
		Assert.Empty(Parking.Instance.parkingCars);
	}

	[Fact]
	public void ACarDrivingInWhenTheGameClosedIsPaidForOnce()
	{
		GameRun.NewPlayer();
		Parking.Instance.CreateParkingCar(new SubassemblyData { carInformation = Production.Instance.currentlyManufacturedCar });
		GameRun.Frames(2);
		ParkingCar car = Parking.Instance.parkingCars[0];
		// The car is still driving in when the game restarts.
		Assert.Equal(ParkingCarState.Moving, car.state);
		ulong money = Player.Instance.money;

		GameRun.Restart();
		GameRun.Seconds(5);
		ulong paid = Player.Instance.money - money;
		// After the first restart the car is paid for either once or not at all.
		Assert.True(paid == 0 || paid == (ulong)car.price, "paid " + paid);
		GameRun.Restart();
		GameRun.Seconds(5);
		// A second restart pays nothing more.
		Assert.Equal(money + paid, Player.Instance.money);
	}

	static void Parked()
	{
		// Waits up to 1200 frames until every car in the parking is Parked.
		for (int i = 0; i < 1200 && !Parking.Instance.parkingCars.TrueForAll(c => c.state == ParkingCarState.Parked); i++)
			GameRun.Frames(1);
		Assert.True(Parking.Instance.parkingCars.TrueForAll(c => c.state == ParkingCarState.Parked), "the cars are parked");
	}

	static Achievement Achievement(AchievementType type)
	{
		// Find returns null when no achievement has the type, so .amount would then throw.
		return Achievements.Instance.data.achievements.Find(a => a.type == type);
	}

	// all five stands built, their time skipped for crystals
	static void BuildTheWholeLine()
	{
		Player.AddMoney(1000000);
		Player.AddCrystals(100);
		for (int n = 1; n <= 5; n++)
		{
			Stand stand = ProductionController.Instance.GetStand(n);
			ShowBuildPanel(stand).Find("Construct button").GetComponent<Button>().onClick.Invoke();
			GameRun.Frames(2);
			// SkipUpgradeTime also ends a build, with no crystals spent.
			stand.SkipUpgradeTime();
			GameRun.Frames(2);
		}
	}

	// a part's materials at each stand, then the player's taps at every stand till the line has done what is awaited
	static void MakeACar(Func<bool> done)
	{
		for (int n = 1; n <= 5; n++)
			Storehouse.Instance.AddRawMaterialsToStand(n, 1, Storehouse.Instance.GetPriceForBuyingMaterials(n, 1));
		// Taps every stand each frame, for at most 600 frames, until done returns true; the assert
		// fails if it never does.
		for (int i = 0; i < 600 && !done(); i++)
		{
			foreach (Stand stand in ProductionController.Instance.stands)
				stand.TapByPlayer();
			GameRun.Frames(1);
		}
		Assert.True(done());
	}

	static Stand BuildFirstStand()
	{
		Stand first = ProductionController.Instance.GetStand(1);
		ShowBuildPanel(first).Find("Construct button").GetComponent<Button>().onClick.Invoke();
		// Waits the full build time plus a second instead of skipping it.
		GameRun.Seconds(first.finalBuildingTimeInSeconds + 1);
		return first;
	}

	static Transform ShowBuildPanel(Stand stand)
	{
		// FindObjectOfType returns the first active panel of that type in the scene.
		BuildOrUpgradeStandPanel panel = UnityEngine.Object.FindObjectOfType<BuildOrUpgradeStandPanel>();
		panel.ShowBuildPanel(stand);
		GameRun.Frames(1);
		return Shown(panel.transform, "Build stand");
	}

	static Transform Shown(Transform owner, string prefab)
	{
		Transform found = null;
		// Only direct children are checked; the last active one with the prefab's clone name wins.
		foreach (Transform child in owner)
			if (child.name == prefab + "(Clone)" && child.gameObject.activeInHierarchy) found = child;
		Assert.NotNull(found);
		return found;
	}
}
