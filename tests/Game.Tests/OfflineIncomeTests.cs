using System;
using System.Collections.Generic;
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
		foreach (Transform container in PowerupsController.Instance.transform)
			foreach (Transform child in container)
				foreach (T powerup in child.gameObject.GetComponents<T>())
					yield return powerup;
	}

	// the powerup's animation is on screen
	static bool Showing(DefaultPowerup powerup)
	{
		foreach (Transform child in powerup.transform)
			if (child.name == powerup.powerupName + "(Clone)")
				return true;
		return false;
	}

	static T WaitFor<T>(string id = null) where T : DefaultPowerup
	{
		for (int frame = 0; frame < 6000; frame++)
		{
			T shown = All<T>().FirstOrDefault(p => (id == null || p.powerupId == id) && Showing(p));
			if (shown != null)
				return shown;
			GameRun.Frames(1);
		}
		throw new Exception((id ?? typeof(T).Name) + " never showed up");
	}

	static void Tap(DefaultPowerup powerup)
	{
		powerup.transform.Find("Clickable").GetComponent<PowerupClickable>().Click();
	}

	// the game closed and started again after the given time away
	static void Away(TimeSpan time)
	{
		SaveGame.Instance.ForceInstantCommit();
		PlayerPrefs.SetString("savegame savedAt", XORCipher.Encrypt(JsonConvert.SerializeObject((DateTime.UtcNow - time).ToString())));
		PlayerPrefs.Save();
		GameRun.Restart();
	}

	// the bonuses' switches are static: none may stay on for the next test
	static void EndPowerups()
	{
		PowerupsController.isTestingMode = false;
		PowerupBonuses.kiteBonusIsActive = PowerupBonuses.roeBonusIsActive = false;
		KitePowerup.cheaperBuildingsUpgradePowerupIsOn = KitePowerup.cheaperRawMaterialsPowerupIsOn = KitePowerup.higherTapPowerPowerupIsOn = false;
		RoePowerup.fasterCarsProductionPowerupIsOn = RoePowerup.fasterCarsSellingPowerupIsOn = RoePowerup.moreExpensiveCarsPowerupIsOn = false;
	}

	static long PowerupsClicked()
	{
		return Achievements.Instance.data.achievements.First(a => a.type == AchievementType.PowerUp).amount;
	}

	[Fact]
	public void TappedPlaneGivesThreeTimesTheCarsMaxPrice()
	{
		StartWithQuickPowerups();
		try
		{
			PlanePowerup plane = WaitFor<PlanePowerup>();
			ulong money = Player.Instance.money;
			Tap(plane);
			GameRun.Frames(1);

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
			GameRun.Seconds(10.5f);
			Assert.False(Showing(gnome));

			// a tap that comes too late gives nothing
			Tap(gnome);
			GameRun.Seconds(2);
			Assert.Equal(crystals, Player.Instance.crystals);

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
			Assert.Equal(1000, UpgradeTimeAndPrice.Instance.GetStandUpgradePrice(1));
			Tap(kite);
			GameRun.Seconds(1);

			Assert.Equal(800, UpgradeTimeAndPrice.Instance.GetStandUpgradePrice(1));
			Assert.True(PowerupBonuses.Instance.kitePanel.activeSelf);
			Assert.StartsWith("4:5", PowerupBonuses.Instance.kitePanelTimeLeft.text);

			PowerupBonuses.Instance.ShowKiteInformationPanel();
			PowerupInfoPanel info = null;
			foreach (Transform child in PowerupBonuses.Instance.panelsContainer)
				info = child.gameObject.GetComponents<PowerupInfoPanel>().FirstOrDefault() ?? info;
			Assert.Equal("Budowa i ulepszenia tańsze o 20%", info.bonus.text);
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
			Assert.Equal(1250, CarSeller.Instance.GetCarOrSubassemblyPrice(1000));
			Thread.Sleep(1100);
			GameRun.Frames(1);

			Away(TimeSpan.FromSeconds(20));
			Assert.True(PowerupBonuses.roeBonusIsActive);
			Assert.Equal(1250, CarSeller.Instance.GetCarOrSubassemblyPrice(1000));
			Assert.StartsWith("4:5", PowerupBonuses.Instance.roePanelTimeLeft.text);
			// and the offline model gets it
			Production_line.OfflineIncome.EarningPowerUp earning = Assert.IsType<Production_line.OfflineIncome.EarningPowerUp>(Assert.Single(PowerupsController.Instance.GetPowerUps()));
			Assert.Equal(0.25m, earning.GetEarningBonus());

			// two hours away end the five-minute bonus
			Away(TimeSpan.FromHours(2));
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
		GameRun.Seconds(3);
		Assert.False(PanelManager.Instance.IsPanelVisible(Panel.OfflineIncome));

		Away(new TimeSpan(2, 5, 0));
		GameRun.Seconds(3);
		Assert.True(PanelManager.Instance.IsPanelVisible(Panel.OfflineIncome));
		Transform time = null;
		foreach (Transform child in OfflineIncomePanel.Instance.transform)
			if (child.name == "Panel container(Clone)")
				time = child.Find("Container/Offline time container/Time container");
		Assert.Equal("0205", string.Concat(new[] { "Hour 1", "Hour 2", "Minute 1", "Minute 2" }.Select(d => time.Find(d + "/Text").GetComponent<TMPro.TextMeshProUGUI>().text)));
	}
}
