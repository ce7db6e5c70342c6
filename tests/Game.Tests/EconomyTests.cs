/*
 * Checks the game's economy from the player's taps down to the save and the server: bonuses bought
 * with crystals, the crystal store, refunds held on the server, the sale of the factory for
 * prestige, double earnings, instant income, bankruptcy, mailbox notices, payment animations and
 * the merchant. Rows and buttons are found in the live scene by name and tapped through Tap, which
 * fails on a button that can't be pressed. GameRun.Frames or GameRun.Seconds advance the game
 * before Player.Instance, SaveGame keys and the server state, read under its lock, are checked.
 * Several tests write the save or the server state directly, then call GameRun.Restart so the game
 * loads that setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class EconomyTests
{
	// The shown panel's row of a bonus in the bonuses panel.
	static Transform BonusRow(string title)
	{
		Transform content = BonusesPanel.Instance.transform.Find("Panel container(Clone)/Mask/Content");
		// The row is taken by the bonus's index in Bonuses.Instance.bonuses, so row order must
		// match that list; an unknown title gives index -1 and GetChild throws.
		return content.GetChild(Bonuses.Instance.bonuses.FindIndex(b => b.title == title));
	}

	// What the player's tap does: nothing on a button that can't be pressed.
	static void Tap(Transform button)
	{
		Button b = button.GetComponent<Button>();
		// onClick.Invoke runs even on a disabled button, so this assert turns a tap on a button
		// that can't be pressed into a failure.
		Assert.True(b.interactable, button.name + " can't be pressed");
		b.onClick.Invoke();
	}


	[Fact]
	public void BuyingALevelledBonusSpendsCrystalsRaisesItsPriceAndIsSaved()
	{
		GameRun.NewPlayer();
		BonusesPanel.Instance.Show(false);
		GameRun.Frames(2);

		// Trace: the player has 25 crystals. The first level costs 4, leaving 21, and adds 10 to
		// the storehouse upgrade, saved as level 1. The next level costs 6, leaving 15, and brings
		// the upgrade to 20.
		Transform row = BonusRow("Ulepszenie magazynu - do prestiżu");
		Assert.Equal("4 " + Sprites.crystalsSprite, row.Find("Buy/Text").GetComponent<TextMeshProUGUI>().text);
		Tap(row.Find("Buy"));
		GameRun.Frames(2);

		Assert.Equal(21L, Player.Instance.crystals);
		Assert.Equal(10, Bonuses.Instance.GetAddedStorehouseUpgrade());
		Assert.Equal(1, (int)JObject.Parse(SaveGame.GetString("bonuses"))["bonusesWithLevels"]["Ulepszenie magazynu - do prestiżu"]);
		row = BonusRow("Ulepszenie magazynu - do prestiżu");
		Assert.Equal("6 " + Sprites.crystalsSprite, row.Find("Buy/Text").GetComponent<TextMeshProUGUI>().text);
		Tap(row.Find("Buy"));
		GameRun.Frames(2);
		Assert.Equal(15L, Player.Instance.crystals);
		Assert.Equal(20, Bonuses.Instance.GetAddedStorehouseUpgrade());
	}

	static Transform StoreOffers()
	{
		BuyingCrystalsPanel.Instance.Show();
		GameRun.Frames(1);
		// The store is shown and given a frame before its offers container is read.
		return BuyingCrystalsPanel.Instance.transform.Find("Panel container(Clone)/Offers container");
	}

	[Fact]
	public void TheStoreAnswersUnpaidSoNoCrystalsAndThePanelSaysSo()
	{
		GameRun.NewPlayer();
		Transform offers = StoreOffers();
		// There are six offers; the first gives 125 crystals for "$0.01 USD".
		Assert.Equal(6, offers.childCount);
		Assert.Equal("125" + Sprites.crystalsSprite, offers.GetChild(0).Find("Amount of crystals").GetComponent<TextMeshProUGUI>().text);
		Assert.Equal("$0.01 USD", offers.GetChild(0).Find("Buy/Text").GetComponent<Text>().text);

		// Without TestPurchasesSucceed set, the purchase fails: crystals stay at 25, the offers
		// are hidden and the error message is shown.
		Tap(offers.GetChild(0).Find("Buy"));
		GameRun.Frames(1);

		Assert.Equal(25L, Player.Instance.crystals);
		Assert.False(offers.gameObject.activeSelf);
		GameObject error = offers.parent.Find("Error message").gameObject;
		Assert.True(error.activeSelf);
		Assert.Equal("Nie udało się zakupić kryształów", error.GetComponent<Text>().text);
	}

	[Fact]
	public void APaidPurchaseAddsTheCrystalsOfEachPack()
	{
		GameRun.NewPlayer();
		// The static flag lets purchases succeed; the finally resets it so later tests see failing
		// purchases again.
		StandardPurchasingModule.TestPurchasesSucceed = true;
		try
		{
			long expected = 25;
			// Each pack is bought from a freshly shown store, found by its position in the same
			// array. The running total goes 25, 150, 575, 1575, 4075, 10075, 27575, and the last
			// one must also be saved under "crystals".
			foreach (long pack in new long[] { 125, 425, 1000, 2500, 6000, 17500 })
			{
				Transform offers = StoreOffers();
				Tap(offers.GetChild(Array.IndexOf(new long[] { 125, 425, 1000, 2500, 6000, 17500 }, pack)).Find("Buy"));
				GameRun.Frames(1);
				expected += pack;
				Assert.Equal(expected, Player.Instance.crystals);
			}
			Assert.Equal(expected, SaveGame.GetLong("crystals"));
		}
		finally { StandardPurchasingModule.TestPurchasesSucceed = false; }
	}

	[Fact]
	public void WhatTheServerHoldsForThePlayerIsAppliedOnceAtStart()
	{
		string nick = GameRun.NewPlayer();
		GameRun.Seconds(2);
		// The refund record is put on the server for this nick, and the restart that follows must
		// apply it.
		lock (GameRun.Server.State)
			GameRun.Server.State.Refunds[nick] = new JObject { ["nick"] = nick, ["money"] = 5000, ["crystals"] = 40, ["fans"] = 7, ["prestige_level"] = 2 };

		GameRun.Restart();
		GameRun.Seconds(2);
		// Money 15000 is the starting 10000 plus the 5000 refund, and crystals 65 are 25 plus 40.
		Assert.Equal(15000UL, Player.Instance.money);
		Assert.Equal(65L, Player.Instance.crystals);
		Assert.Equal(7L, Player.Instance.fans);
		Assert.Equal(2, Player.Instance.prestige);
		lock (GameRun.Server.State)
		{
			// The refund is removed on the server, which now holds 65 crystals, and a second
			// restart leaves money and crystals unchanged, so the refund counts once.
			Assert.False(GameRun.Server.State.Refunds.ContainsKey(nick));
			Assert.Equal(65m, GameRun.Server.State.Players[nick].Num("crystals"));
		}

		GameRun.Restart();
		GameRun.Seconds(2);
		Assert.Equal(15000UL, Player.Instance.money);
		Assert.Equal(65L, Player.Instance.crystals);
	}

	[Fact]
	public void SellingTheFactoryToTheSheikhGivesThePrestigeRewardsAndStartsOver()
	{
		string nick = GameRun.NewPlayer();
		Prestige prestige = UnityEngine.Object.FindObjectOfType<Prestige>();
		prestige.ShowStatePanel(true);
		GameRun.Frames(1);
		Transform state = prestige.transform.Find("State panel(Clone)");
		// Before enough money the state panel offers nothing to browse and the sheikh is not
		// shown.
		Assert.False(state.Find("Browse the offer").gameObject.activeSelf);
		Assert.False(Sheikh.Instance.IsVisible());

		// With 3,500,000 added, the progress slider reaches 1 and after two seconds the sheikh
		// appears with an offer of 110K.
		Player.AddMoney(3500000);
		GameRun.Seconds(2);
		Assert.True(Sheikh.Instance.IsVisible());
		state = prestige.transform.Find("State panel(Clone)");
		Assert.Equal(1f, state.Find("Progress").GetComponent<Slider>().value, 3);
		Tap(state.Find("Browse the offer"));
		GameRun.Frames(1);
		Transform offer = prestige.transform.Find("Offer(Clone)");
		Assert.Contains("110K " + Sprites.moneySprite, offer.Find("Offer").GetComponent<TextMeshProUGUI>().text);

		Tap(offer.Find("Sell"));
		GameRun.Seconds(10);

		// After the sale, money is 110000, crystals are 45 (25 plus 20), fans 350, prestige 1, and
		// the car price increase is 25. A different Prestige object now exists, and the server
		// holds prestige 1.
		Assert.Equal(110000UL, Player.Instance.money);
		Assert.Equal(45L, Player.Instance.crystals);
		Assert.Equal(350L, Player.Instance.fans);
		Assert.Equal(1, Player.Instance.prestige);
		Assert.Equal(25f, Player.Instance.percentOfIncreasePriceOfCars);
		Assert.NotSame(prestige, UnityEngine.Object.FindObjectOfType<Prestige>());
		lock (GameRun.Server.State)
			Assert.Equal(1m, GameRun.Server.State.Players[nick].Num("prestige"));
	}

	[Fact]
	public void ABonusDearerThanTheCrystalsCantBeBought()
	{
		GameRun.NewPlayer();
		BonusesPanel.Instance.Show(false);
		GameRun.Frames(2);

		// The bonus costs 30 crystals, more than the 25 held, so its button can't be pressed,
		// nothing is spent and the construction time factor stays 1.
		Transform buy = BonusRow("Zmniejsz czas budowy - do prestiżu").Find("Buy");
		Assert.Equal("30 " + Sprites.crystalsSprite, buy.Find("Text").GetComponent<TextMeshProUGUI>().text);
		Assert.False(buy.GetComponent<Button>().interactable);
		Assert.Equal(25L, Player.Instance.crystals);
		Assert.Equal(1f, Bonuses.Instance.GetReduceConstrucionTime());
	}

	[Fact]
	public void DoubleEarningsForAnHourDoublesPricesIsSavedAndTheHudCountsItDown()
	{
		GameRun.NewPlayer();
		BonusesPanel.Instance.Show(false);
		GameRun.Frames(2);
		// Without the bonus, a price of 100 stays 100; with it, 100 becomes 200, and the crystals
		// fall from 25 to 15.
		Assert.Equal(100L, Bonuses.Instance.GetBonusToEarningsPrice(100));

		Tap(BonusRow("Bonus do zarobków na 1h").Find("Buy"));
		GameRun.Seconds(2);

		Assert.Equal(15L, Player.Instance.crystals);
		Assert.Equal(200L, Bonuses.Instance.GetBonusToEarningsPrice(100));
		// The end time is saved; 58 to 60 minutes must remain after the two seconds that passed.
		DateTime end = (DateTime)JObject.Parse(SaveGame.GetString("bonuses"))["timeWhenBonusToEarningsWillFinish"];
		Assert.InRange((end - DateTime.UtcNow).TotalMinutes, 58, 60);
		// A second press, invoked directly past Tap, changes neither the crystals nor the end
		// time.
		BonusRow("Bonus do zarobków na 1h").Find("Buy").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(15L, Player.Instance.crystals);
		Assert.Equal(end, Bonuses.Instance.timeWhenBonusToEarningsWillFinish);
		TextMeshProUGUI hud = UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Single(t => t.transform.parent.name == "Bonus to earnings(Clone)");
		// The HUD shows either 1h or 59 minutes and some seconds, depending on when it last
		// refreshed.
		Assert.Matches("^Bonus do zarobków: (1h|59m[0-9]+s)$", hud.text);
	}

	[Fact]
	public void AnAdGivesFourHoursOfDoubleEarningsOnTopOfWhatIsLeft()
	{
		GameRun.NewPlayer();
		BonusesPanel.Instance.Show(false);
		GameRun.Frames(2);
		Tap(BonusRow("Bonus do zarobków na 1h").Find("Buy"));
		GameRun.Frames(2);

		Transform buy = BonusRow("Bonus do zarobków").Find("Buy");
		// The ad row's button shows the advertisement sprite instead of a price, and watching
		// costs no crystals.
		Assert.Equal(Sprites.advertisementSprite, buy.Find("Text").GetComponent<TextMeshProUGUI>().text);
		Tap(buy);
		GameRun.Frames(2);

		Assert.Equal(15L, Player.Instance.crystals);
		// About five hours remain: the hour already bought plus four from the ad.
		Assert.InRange((Bonuses.Instance.timeWhenBonusToEarningsWillFinish - DateTime.UtcNow).TotalHours, 4.9, 5);
	}

	[Fact]
	public void InstantIncomeForThreeHoursPaysWhatTheRowOffers()
	{
		GameRun.NewPlayer();
		// With 75 crystals added the player holds 100; the row's money price must equal
		// GetIncome(3), and after buying 20 crystals remain, so the bonus cost 80.
		Player.AddCrystals(75);
		BonusesPanel.Instance.Show(false);
		GameRun.Frames(2);
		Bonus bonus = Bonuses.Instance.bonuses.Single(b => b.title == "Zarobek za 3h");
		long income = Bonuses.Instance.GetIncome(3);
		Assert.True(income > 0);
		Assert.Equal(income, bonus.moneyPrice);
		ulong money = Player.Instance.money;

		Tap(BonusRow("Zarobek za 3h").Find("Buy"));
		GameRun.Seconds(2);

		Assert.Equal(20L, Player.Instance.crystals);
		Assert.Equal(money + (ulong)income, Player.Instance.money);
	}

	// The player is a member of a new company on the server and in the save, then the game starts again.
	static string JoinNewCompany(string nick)
	{
		// The company is written straight into the server state and the save, with no request
		// sent; the player becomes its president.
		string company = "c" + Guid.NewGuid().ToString("N").Substring(0, 10);
		lock (GameRun.Server.State)
		{
			GameRun.Server.State.Companies[company] = new GameServer.CompanyRecord { Name = company };
			GameRun.Server.State.Players[nick].Company = company;
			GameRun.Server.State.Players[nick].Rank = "Prezes";
		}
		SaveGame.SaveString("company", company, true);
		return company;
	}

	[Fact]
	public void MoneyBelowZeroWithNothingToSellShowsBankruptcyAndNewGameStartsOver()
	{
		string nick = GameRun.NewPlayer();
		JoinNewCompany(nick);
		GameRun.Restart();
		Player.AddFans(30);
		// The player has 30 fans and loses 15000 from the starting 10000, which puts money below
		// zero and shows the bankruptcy panel after one frame.
		Player.SubtractMoney(15000);
		GameRun.Frames(1);

		Transform panel = BankruptcyPanel.Instance.transform.Find("Panel container(Clone)");
		Assert.NotNull(panel);
		Tap(panel.Find("Close"));
		GameRun.Seconds(2);
		// Once closed, the panel doesn't come back on a further loss, and the save records that it
		// was shown.
		Player.SubtractMoney(1);
		GameRun.Frames(1);
		Assert.False(PanelManager.Instance.IsPanelVisible(Panel.Bankruptcy));
		Assert.True(JsonConvert.DeserializeObject<BankruptcyData>(SaveGame.GetString("bankruptcy")).panelWasShown);

		// closed, the player starts over from the settings
		SettingsPanel.Instance.ShowPanel();
		GameRun.Frames(2);
		// New game in the settings leads to the bankruptcy panel's own New game button, which
		// starts over.
		Tap(SettingsPanel.Instance.transform.Find("Panel container(Clone)/New game"));
		GameRun.Frames(2);
		Tap(BankruptcyPanel.Instance.transform.Find("Panel container(Clone)/New game"));
		GameRun.Seconds(2);

		// Starting over restores 10000 money, both in the game and in the save, with zero fans,
		// and the server lists the player among the bankrupts.
		Assert.Equal(10000UL, Player.Instance.money);
		Assert.False(Player.Instance.hasNegativeAmountOfMoney);
		Assert.Equal(0L, Player.Instance.fans);
		Assert.Equal(10000UL, SaveGame.GetUlong("money"));
		lock (GameRun.Server.State)
			Assert.Contains(GameRun.Server.State.Bankrupts, b => b.Nick == nick);
	}

	[Fact]
	public void CompanyMatesWhoWentBankruptReachTheMailboxOnce()
	{
		string nick = GameRun.NewPlayer();
		string company = JoinNewCompany(nick);
		lock (GameRun.Server.State)
		{
			// The company has two bankrupt records, one for a mate and one for the player.
			GameRun.Server.State.Bankrupts.Add(new GameServer.BankruptRecord("mate", company, DateTime.UtcNow));
			GameRun.Server.State.Bankrupts.Add(new GameServer.BankruptRecord(nick, company, DateTime.UtcNow));
		}
		GameRun.Restart();
		GameRun.Seconds(2);
		GameRun.Restart();
		GameRun.Seconds(2);

		// After two restarts the mailbox holds exactly one message, for the mate: the player's own
		// record adds none, and the mate's isn't repeated.
		Assert.Equal(new[] { "mate zbankrutował i zaczął grę od nowa." }, Player.Instance.mailboxData.messages.Select(m => m.message));
	}

	[Fact]
	public void PaymentsRiseAsTextAndFlyToTheTopBarThenGoAwayWithoutErrors()
	{
		GameRun.NewPlayer();
		var errors = new List<string>();
		// Only errors and exceptions whose stack trace mentions Animation are collected; the
		// handler is removed in the finally, before the list is checked.
		Application.LogCallback log = (m, st, t) => { if ((t == LogType.Exception || t == LogType.Error) && st != null && st.Contains("Animation")) errors.Add(m + "\n" + st); };
		Application.logMessageReceived += log;
		try
		{
			Player.AddCrystals(5);
			// Adding 5 crystals shows a rising "+5" text with the crystals sprite.
			Assert.Equal("+5 " + Sprites.crystalsSprite, PaymentAnimation.Instance.transform.Find("Payment animation(Clone)/Text").GetComponent<TextMeshProUGUI>().text);
			foreach (AnimationSprite sprite in new[] { AnimationSprite.Money, AnimationSprite.Crystals, AnimationSprite.Fans })
				TopBarPaymentAnimation.Instance.Show(Vector3.zero, sprite);
			GameRun.Frames(3);
			Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<RectTransform>().Where(r => r.name == "Fans sprite(Clone)"));
			GameRun.Seconds(5);
			// Five seconds later every flying sprite and payment text has been destroyed.
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<RectTransform>().Where(r => r.name.EndsWith(" sprite(Clone)")));
			Assert.Equal(0, PaymentAnimation.Instance.transform.childCount);
		}
		finally { Application.logMessageReceived -= log; }
		Assert.Empty(errors);
	}

	[Fact]
	public void WithEightParkedCarsTheMerchantComesAndBuysAShareOfThemForCash()
	{
		GameRun.NewPlayer();
		var cars = new JArray(); // parked at their spots, slow to sell: the car seller sells none meanwhile
		// Cars get ids 1 to 8 and spots parkingSpot01 to parkingSpot08 through the "00" format.
		for (int i = 1; i <= 8; i++)
			cars.Add(new JObject { ["id"] = i, ["typeId"] = 0, ["state"] = (int)ParkingCarState.Parked, ["price"] = 1000, ["sellingTime"] = 300,
				["parkingSpotId"] = "parkingSpot" + i.ToString("00"), ["sortingOrder"] = i });
		SaveGame.SaveString("parking", new JObject { ["level"] = 1, ["parkingSpotsNumber"] = 10, ["numberOfCreatedCars"] = 8, ["parkingCars"] = cars }.ToString(), true);
		// The merchant's next appearance is already selected and a year past, so after the restart
		// he is not shown yet but appears within 61 seconds.
		SaveGame.SaveString("merchant", new JObject { ["dateWasSelected"] = true, ["nextDateTimeOfAppearance"] = DateTime.Now.AddYears(-1) }.ToString(), true);
		GameRun.Restart();
		Assert.False(Merchant.Instance.AnimationIsVisible());

		GameRun.Seconds(61);
		Assert.True(Merchant.Instance.AnimationIsVisible());
		Tap(Merchant.Instance.transform.Find("Mechant animation(Clone)").GetChild(0));
		GameRun.Frames(1);
		Transform panel = MerchantPanel.Instance.transform.Find("Panel(Clone)");
		string offer = panel.Find("Offer").GetComponent<TextMeshProUGUI>().text;
		// The number of cars sold is read from the offer text after "ciebie " and must be between
		// 1 and 4; the expected cash is that count times the minimum price of car type 0.
		int sold = int.Parse(System.Text.RegularExpressions.Regex.Match(offer, "ciebie ([0-9]+)").Groups[1].Value);
		Assert.True(sold >= 1 && sold <= 4, offer);
		long price = sold * Production.Instance.GetCarMinPrice(0);
		ulong money = Player.Instance.money;

		Tap(panel.Find("Yes"));
		// The test waits up to 200 game seconds for the parking to drop to 8 minus the cars sold.
		for (int t = 0; t < 200 && Parking.Instance.parkingCars.Count > 8 - sold; t++)
			GameRun.Seconds(1);

		Assert.Equal(money + (ulong)price, Player.Instance.money);
		Assert.Equal(8 - sold, Parking.Instance.parkingCars.Count);
		Assert.Equal(8 - sold, ((JArray)JObject.Parse(SaveGame.GetString("parking"))["parkingCars"]).Count);
		Assert.False(MerchantPanel.Instance.isVisible);
	}

	[Fact]
	public void TheMerchantOffersNoCarThatIsBeingSold()
	{
		GameRun.NewPlayer();
		// A single car is made from the current production, and the test waits up to 1200 frames
		// for it to park; the car seller is then selling it, so the merchant offers 0 cars.
		Parking.Instance.CreateParkingCar(new SubassemblyData { carInformation = Production.Instance.currentlyManufacturedCar });
		for (int i = 0; i < 1200 && Parking.Instance.parkingCars[0].state != ParkingCarState.Parked; i++)
			GameRun.Frames(1);
		Assert.True(CarSeller.Instance.IsCurrentlySellingCar(Parking.Instance.parkingCars[0]));

		Merchant.Instance.ShowPanel(); // the tap on the merchant, here with the one car on the parking
		GameRun.Frames(1);
		Assert.Contains("ciebie 0 ", MerchantPanel.Instance.transform.Find("Panel(Clone)/Offer").GetComponent<TextMeshProUGUI>().text);
	}
}
