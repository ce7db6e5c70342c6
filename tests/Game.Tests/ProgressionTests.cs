/*
 * xUnit tests drive the game's daily login, daily tasks, achievements, mailbox and tutorial
 * through the same menu and panel buttons a player uses, then check player totals and the JSON the
 * game saved through SaveGame. Time is moved forward by DaysPass, which shifts the saved
 * daily-login times back and restarts the game, so every time check reads the changed save at
 * start-up. Panels are reached with Shown, which returns the active "(Clone)" instance of a prefab
 * under its owner and fails the test when there is none. Each click is followed by running two
 * frames before any state is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Daily login, daily tasks, achievements, the mailbox, the tutorial.
public class ProgressionTests
{
	// ---- daily login ----

	[Fact]
	public void DailyLoginShowsTheTableAndCollectingPaysOnceAndMovesTheStreak()
	{
		// The list returned by GameRun.Errors for a fresh start must hold no entry that mentions
		// DailyLogin.
		List<string> errors = GameRun.Errors(() => GameRun.NewPlayer());
		Assert.DoesNotContain(errors, e => e.Contains("DailyLogin"));

		Transform panel = ShowDailyLogin();
		// The first card's text must equal the formatted GetIncome(1), so money rewards are priced
		// from that income.
		long income = Bonuses.Instance.GetIncome(1);
		Assert.Equal(DisplayedAmount.GetDisplayedAmount(income), panel.Find("Rewards").GetChild(0).Find("Reward").GetComponent<Text>().text);
		Assert.StartsWith("Czas do odbioru: ", panel.Find("Time to collection").GetComponent<TextMeshProUGUI>().text);
		// On the first day nothing is collectable yet, so Collect is disabled.
		Assert.False(panel.Find("Collect").GetComponent<Button>().interactable);

		// the next day the first reward waits; collecting pays it, and only once
		DaysPass(1);
		panel = ShowDailyLogin();
		Button collect = panel.Find("Collect").GetComponent<Button>();
		Assert.True(collect.interactable);
		ulong money = Player.Instance.money;
		collect.onClick.Invoke();
		GameRun.Frames(2);
		// money is ulong and income is long, hence the cast; one collection adds exactly one
		// income.
		Assert.Equal(money + (ulong)income, Player.Instance.money);
		Assert.Equal(RewardState.Collected, SavedRewards()[0].state);
		Assert.True(Shown(DailyLoginPanel.Instance.transform, "Panel container").Find("Rewards").GetChild(0).Find("Collected").gameObject.activeSelf);

		// The button is disabled, and the direct CollectReward call below still pays nothing, so
		// the once-only rule is enforced in DailyLogin and not only by the button.
		Assert.False(Shown(DailyLoginPanel.Instance.transform, "Panel container").Find("Collect").GetComponent<Button>().interactable);
		DailyLogin.Instance.CollectReward();
		Assert.Equal(money + (ulong)income, Player.Instance.money);
		// The second reward stays CantCollectYet because only one day has passed.
		Assert.Equal(RewardState.CantCollectYet, SavedRewards()[1].state);
	}

	[Fact]
	public void SixDaysPayMoneyCrystalsAndFansInTurnThenANewTableBegins()
	{
		GameRun.NewPlayer();
		// Every money reward is a multiple of this income; with an income of 10, day 1 pays 10,
		// day 4 pays 20 and day 5 pays 40.
		long income = Bonuses.Instance.GetIncome(1);
		for (int day = 1; day <= 6; day++)
		{
			DaysPass(1);
			ulong money = Player.Instance.money;
			// Totals are read right before each click, so each day is checked as a difference.
			long crystals = Player.Instance.crystals, fans = Player.Instance.fans;
			ShowDailyLogin().Find("Collect").GetComponent<Button>().onClick.Invoke();
			GameRun.Frames(2);
			// The ulong difference is cast to long to compare with the long product; the three
			// arrays give day by day which currency each reward pays.
			Assert.Equal(new[] { 1, 0, 0, 2, 4, 0 }[day - 1] * income, (long)(Player.Instance.money - money));
			Assert.Equal(new[] { 0, 25, 0, 0, 0, 100 }[day - 1], Player.Instance.crystals - crystals);
			Assert.Equal(new[] { 0, 0, 250, 0, 0, 0 }[day - 1], Player.Instance.fans - fans);
		}
		// after the sixth a fresh table, its first reward from the next day on
		DailyLoginReward[] rewards = SavedRewards();
		// Once the sixth reward is taken, every reward of the table is reset to CantCollectYet.
		Assert.All(rewards, r => Assert.Equal(RewardState.CantCollectYet, r.state));
		// The fresh table's first reward opens only after the game's current UTC time.
		Assert.True(rewards[0].nearestTimeWhenPlayerCanCollectReward > Player.DateTimeUtcNow());
	}

	[Fact]
	public void AMissedDayStartsTheStreakAgain()
	{
		GameRun.NewPlayer();
		DaysPass(1);
		ShowDailyLogin().Find("Collect").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);

		// two days missed: the table starts over with its first reward (money), not the second (crystals)
		DaysPass(2);
		long crystals = Player.Instance.crystals;
		ulong money = Player.Instance.money;
		ShowDailyLogin().Find("Collect").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		// Crystals are unchanged, so the second reward (crystals) was not paid.
		Assert.Equal(crystals, Player.Instance.crystals);
		Assert.True(Player.Instance.money > money);
		Assert.Equal(RewardState.Collected, SavedRewards()[0].state);
		// The second reward still offers its 25 crystals but is not collected, so the table
		// restarted rather than moved on.
		Assert.Equal(25, SavedRewards()[1].crystalsPrize);
		Assert.NotEqual(RewardState.Collected, SavedRewards()[1].state);
	}

	[Fact]
	public void AWaitingRewardPulsesTheMenuButtonAtStartUntilThePanelOpens()
	{
		GameRun.NewPlayer();
		Assert.False(DailyLoginPanel.Instance.menuPulseAnimator.GetBool("Pulse"));

		DaysPass(1);
		// DaysPass restarts the game, so the pulse is switched on at start-up when a reward is
		// waiting.
		Assert.True(DailyLoginPanel.Instance.menuPulseAnimator.GetBool("Pulse"));
		Menu.Instance.DailyLoginButton();
		// Opening the panel from the menu clears the pulse.
		Assert.False(DailyLoginPanel.Instance.menuPulseAnimator.GetBool("Pulse"));
	}

	// ---- daily tasks ----

	[Fact]
	public void TasksOfferThreeAndAChosenTaskDoneInTimePaysAndIsMailed()
	{
		GameRun.NewPlayer();
		Menu.Instance.TasksButton();
		GameRun.Frames(2);
		Transform cards = Shown(TasksPanel.Instance.transform, "Select task").Find("Tasks");
		// Each of the three cards starts with its car count in bold TextMeshPro rich text.
		for (int i = 0; i < 3; i++)
			Assert.StartsWith("Wyprodukuj <b>" + Tasks.Instance.tasksToSelectFrom[i].numberOfCarsToBuild + "</b> ", cards.GetChild(i).Find("Information/Task").GetComponent<TextMeshProUGUI>().text);

		Task task = Tasks.Instance.tasksToSelectFrom[1];
		cards.GetChild(1).Find("Accept").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		// The task state is saved as the integer value of TasksState under the "tasks" key.
		Assert.Equal((int)TasksState.Selected, JObject.Parse(SaveGame.GetString("tasks")).Value<int>("state"));
		Assert.Contains("Wyprodukowano: <b>0</b> / " + task.numberOfCarsToBuild, Shown(TasksPanel.Instance.transform, "Task selected").Find("Progress").GetComponent<TextMeshProUGUI>().text);

		// the cars of the task leave the line (a car of another model does not count)
		ulong money = Player.Instance.money;
		long fans = Player.Instance.fans, crystals = Player.Instance.crystals;
		// A car of another id is reported first and must not advance the task, then exactly
		// numberOfCarsToBuild cars of the task's model.
		CarInformation other = Production.Instance.cars.First(c => c.id != task.carId);
		Tasks.Instance.CarWasBuilt(other);
		for (int i = 0; i < task.numberOfCarsToBuild; i++)
			Tasks.Instance.CarWasBuilt(Production.Instance.GetCarInformation(task.carId));
		GameRun.Frames(2);
		// The task pays all three prizes at once, each added to the total read before the cars.
		Assert.Equal(money + (ulong)task.priceMoney, Player.Instance.money);
		Assert.Equal(fans + task.priceFans, Player.Instance.fans);
		Assert.Equal(crystals + task.priceCrystals, Player.Instance.crystals);
		Assert.StartsWith("Zadanie wykonane.", Player.Instance.mailboxData.messages[0].message);
		Assert.Equal(TasksState.WaitingForNewTask, Tasks.Instance.state);
		// Called only for its Assert.NotNull: the waiting panel must be shown.
		Shown(TasksPanel.Instance.transform, "Waiting for a new task");
	}

	[Fact]
	public void ATaskOutOfTimeOrCancelledFailsAndTheWaitIsSkippedFor5Crystals()
	{
		GameRun.NewPlayer();
		Menu.Instance.TasksButton();
		GameRun.Frames(2);
		Task task = Tasks.Instance.tasksToSelectFrom[0];
		Shown(TasksPanel.Instance.transform, "Select task").Find("Tasks").GetChild(0).Find("Accept").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);

		// its timer goes on after a restart, and when the time is out the task fails unpaid
		GameRun.Restart();
		// The chosen task and its state are restored from the save after a restart.
		Assert.Equal(TasksState.Selected, Tasks.Instance.state);
		ulong money = Player.Instance.money;
		// Ten frames of task.time / 8 each add up to 1.25 times the task's time; with a time of 80
		// that is 10 frames of 10, 100 in all, past the limit.
		Engine.RunFrames(10, task.time / 8f);
		Assert.Equal(TasksState.WaitingForNewTask, Tasks.Instance.state);
		Assert.Equal("Niestety, zadanie nie zostało wykonane", Player.Instance.mailboxData.messages[0].message);
		// A failed task adds no money.
		Assert.True(Player.Instance.money <= money);

		// the wait for new tasks is skipped for 5 crystals
		Menu.Instance.TasksButton();
		GameRun.Frames(2);
		long crystals = Player.Instance.crystals;
		Shown(TasksPanel.Instance.transform, "Waiting for a new task").Find("Skip").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		// Skipping costs exactly 5 crystals and returns the state to NotSelected, which shows the
		// selection panel again.
		Assert.Equal(crystals - 5, Player.Instance.crystals);
		Assert.Equal(TasksState.NotSelected, Tasks.Instance.state);

		// new ones after an ad; a chosen one cancelled fails at once
		Transform panel = Shown(TasksPanel.Instance.transform, "Select task");
		Task[] before = Tasks.Instance.tasksToSelectFrom.ToArray();
		panel.Find("Change tasks").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		// Changing tasks replaces all three, so no earlier task is left in the list.
		Assert.DoesNotContain(Tasks.Instance.tasksToSelectFrom, t => before.Contains(t));
		Shown(TasksPanel.Instance.transform, "Select task").Find("Tasks").GetChild(2).Find("Accept").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		Shown(TasksPanel.Instance.transform, "Task selected").Find("Cancel the task").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		Assert.Equal(TasksState.WaitingForNewTask, Tasks.Instance.state);
		// Two failure mails by now: one from the timeout and one from the cancel.
		Assert.Equal(2, Player.Instance.mailboxData.messages.Count(m => m.message == "Niestety, zadanie nie zostało wykonane"));
	}

	// ---- achievements ----

	[Fact]
	public void AReachedAchievementShowsTheAnimationAndCollectingGivesItsCrystals()
	{
		GameRun.NewPlayer();
		AchievementUnlockedAnimation.isPlaying = false; // a static: a new program starts without one (Engine.Reset keeps statics)
		// 250 taps pass the first level's target of 200, as the "250/200" progress text below
		// shows.
		Achievements.Instance.AddAmountToAchievement(250, AchievementType.Tap);
		GameRun.Frames(2);
		Assert.NotNull(Shown(AchievementsPanel.Instance.achievementUnlockedAnimationContainer.transform, "Achievement unlocked animation").GetComponent(typeof(AchievementUnlockedAnimation)));
		// A reached achievement also pulses the achievements menu button until that panel opens.
		Assert.True(AchievementsPanel.Instance.menuPulseAnimator.GetBool("Pulse"));

		Menu.Instance.AchievementsButton();
		GameRun.Frames(2);
		Assert.False(AchievementsPanel.Instance.menuPulseAnimator.GetBool("Pulse"));
		Achievement taps = Achievements.Instance.data.achievements.First(a => a.type == AchievementType.Tap);
		Assert.Equal("250/200", taps.container.transform.Find("Progress/Fill Area/Description").GetComponent<Text>().text);
		long crystals = Player.Instance.crystals;
		Button collect = taps.container.transform.Find("Collect").GetComponent<Button>();
		Assert.True(collect.interactable);
		collect.onClick.Invoke();
		GameRun.Frames(2);
		// Collecting pays 5 crystals.
		Assert.Equal(crystals + 5, Player.Instance.crystals);
		// The target text moves on to the next level's 1K taps.
		Assert.Equal("Tapnij 1K razy.", taps.container.transform.Find("Target").GetComponent<TextMeshProUGUI>().text);
		JToken saved = JObject.Parse(SaveGame.GetString("achievements"))["achievements"].First(a => a.Value<int>("type") == (int)AchievementType.Tap);
		Assert.Equal(1, saved.Value<int>("level"));
		// The saved amount is 50, that is 250 taps minus the 200 the first level used, carried
		// over to level 1.
		Assert.Equal(50, saved.Value<long>("amount"));
	}

	[Fact]
	public void EveryCountTheGameKeepsHasItsAchievement()
	{
		GameRun.NewPlayer();
		List<string> errors = GameRun.Errors(() =>
		{
			// Adding 1 to every AchievementType must log no errors, so each type needs an entry in
			// the achievements data.
			foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
				Achievements.Instance.AddAmountToAchievement(1, type);
		});
		Assert.Empty(errors);
	}

	[Fact]
	public void ASetAmountKeepsTheHighestAndTheLastLevelLeavesThePanel()
	{
		GameRun.NewPlayer();
		Achievements.Instance.SetAmountForAchievement(7, AchievementType.Storehouse);
		Achievements.Instance.SetAmountForAchievement(3, AchievementType.Storehouse);
		// A set amount keeps the highest value: 7 then 3 leaves 7.
		Assert.Equal(7, Achievements.Instance.data.achievements.First(a => a.type == AchievementType.Storehouse).amount);

		// One join is enough to make the JoinCompany achievement collectable.
		Achievements.Instance.AddAmountToAchievement(1, AchievementType.JoinCompany);
		Menu.Instance.AchievementsButton();
		GameRun.Frames(2);
		Achievement join = Achievements.Instance.data.achievements.First(a => a.type == AchievementType.JoinCompany);
		GameObject container = join.container;
		container.transform.Find("Collect").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		Assert.True(join.NoMoreLevels());
		// The container is destroyed; Unity's overloaded == makes a destroyed object equal null,
		// so == is used rather than Assert.Null.
		Assert.True(container == null);
		Achievements.Instance.AddAmountToAchievement(1, AchievementType.JoinCompany);
		// After the last level, amounts added no longer count, so the amount stays 0.
		Assert.Equal(0, join.amount);
	}

	// ---- mailbox ----

	[Fact]
	public void TheMailboxListsMessagesNewestFirstMarksThemReadAndKeepsThem()
	{
		GameRun.NewPlayer();
		Menu.Instance.MailboxButton();
		GameRun.Frames(2);
		// An empty mailbox shows its "No messages" element.
		Assert.True(Shown(MailboxPanel.Instance.transform, "Panel container").Find("No messages").gameObject.activeSelf);
		PanelManager.Instance.TryToClosePanel(Panel.Mailbox);

		Mailbox.Instance.AddMessage("Spółka A została rozwiązana.");
		Mailbox.Instance.AddMessage("Zostałeś wyrzucony ze spółki.");
		Transform panel = ShowMailbox();
		Assert.False(panel.Find("No messages").gameObject.activeSelf);
		Transform[] mails = Mails(panel);
		// A was added before B, and B is listed first: newest first.
		Assert.Equal(new[] { "Zostałeś wyrzucony ze spółki.", "Spółka A została rozwiązana." }, mails.Select(m => m.Find("Message").GetComponent<TextMeshProUGUI>().text));
		// Every message is unread on its first showing.
		Assert.All(mails, m => Assert.True(m.Find("Unread").gameObject.activeSelf));

		GameRun.Restart();
		// After a restart the messages shown earlier are marked read.
		Assert.All(Mails(ShowMailbox()), m => Assert.False(m.Find("Unread").gameObject.activeSelf));
		// Both messages survive the restart in the saved mailbox data.
		Assert.Equal(2, Player.Instance.mailboxData.messages.Count);
	}

	// ---- tutorial ----

	[Fact]
	public void TheTutorialShowsItsStepsInOrderEachOnceAndSkippingEndsIt()
	{
		GameRun.NewPlayer();
		GameRun.Frames(2);
		Tutorial tutorial = Tutorial.Instance;
		// A new player's tutorial starts with the hand animator in the EnteringNick state.
		Assert.Equal("EnteringNick Tutorial hand", Shown(tutorial.containerForSpriteRendererAnimation.transform, "Tutorial hand sprite renderer").GetComponent<Animator>().currentState);
		Assert.True(tutorial.skipButton.activeSelf);
		// The left menu's hidden button stays disabled while the tutorial runs.
		Assert.False(Menu.Instance.leftMenuHiddenButton.GetComponent<Button>().interactable);

		// one step at a time: the bonuses' step waits while the first one shows
		Menu.Instance.BonusesButton();
		GameRun.Seconds(1);
		PanelManager.Instance.TryToClosePanel(Panel.Bonuses);
		// Opening Bonuses during the first step must not start the assistant animation; only one
		// step shows at a time.
		Assert.DoesNotContain(tutorial.transform.Cast<Transform>(), t => t.name == "Assistant animation(Clone)" && t.gameObject.activeInHierarchy);

		// tapping the first stand moves on to the build button
		ShowBuildPanel(ProductionController.Instance.GetStand(1));
		GameRun.Seconds(1);
		Assert.Equal("BuildButton Tutorial hand", Shown(tutorial.transform, "Tutorial hand image").GetComponent<Animator>().currentState);
		// EnteringNick is recorded in the saved shownTutorials list, which keeps a shown step from
		// showing again.
		Assert.Contains((int)TutorialStep.EnteringNick, JObject.Parse(SaveGame.GetString("tutorial"))["shownTutorials"].Values<int>());

		// a step shown is not shown again after a restart; skipping ends the tutorial for good
		GameRun.Restart();
		GameRun.Frames(2);
		tutorial = Tutorial.Instance;
		// After the restart no sprite hand is active: the step already shown is not replayed.
		Assert.DoesNotContain(tutorial.containerForSpriteRendererAnimation.transform.Cast<Transform>(), t => t.gameObject.activeInHierarchy);
		ShowBuildPanel(ProductionController.Instance.GetStand(1));
		GameRun.Seconds(1);
		tutorial.Skip();
		GameRun.Frames(2);
		// Skipping hides the skip button, enables the menu button, removes the hand and saves the
		// skip flag true.
		Assert.False(tutorial.skipButton.activeSelf);
		Assert.True(Menu.Instance.leftMenuHiddenButton.GetComponent<Button>().interactable);
		Assert.DoesNotContain(tutorial.transform.Cast<Transform>(), t => t.name.StartsWith("Tutorial hand") && t.gameObject.activeInHierarchy);
		Assert.True(JObject.Parse(SaveGame.GetString("tutorial")).Value<bool>("skip"));
		Menu.Instance.BonusesButton();
		GameRun.Seconds(1);
		// Once the tutorial is skipped, opening Bonuses starts no tutorial clone.
		Assert.DoesNotContain(tutorial.transform.Cast<Transform>(), t => t.gameObject.activeInHierarchy && t.name.EndsWith("(Clone)"));
	}

	// ---- helpers ----

	// the player comes back days later: the saved table's times move back that much, and the game starts again
	static void DaysPass(double days)
	{
		// The shift is applied to the save itself, so the restart below reads times that lie that
		// many days earlier.
		JObject data = JObject.Parse(SaveGame.GetString("dailyLogin"));
		foreach (JToken reward in data["rewards"])
			reward["nearestTimeWhenPlayerCanCollectReward"] = reward.Value<DateTime>("nearestTimeWhenPlayerCanCollectReward").AddDays(-days);
		DateTime allTicks = data.Value<DateTime>("timeWhenToShowAllTicks");
		// DateTime.AddDays throws ArgumentOutOfRangeException below MinValue, so an unset
		// DateTime.MinValue is left as it is instead of being shifted.
		if (allTicks > DateTime.MinValue.AddDays(days))
			data["timeWhenToShowAllTicks"] = allTicks.AddDays(-days);
		SaveGame.SaveString("dailyLogin", data.ToString(), true);
		// The game restarts to load the shifted save, as a player returning later would.
		GameRun.Restart();
	}

	static Transform ShowDailyLogin()
	{
		// A panel left open by an earlier call is closed first, so every call opens it through the
		// menu button.
		PanelManager.Instance.TryToClosePanel(Panel.DailyLogin);
		Menu.Instance.DailyLoginButton();
		GameRun.Frames(2);
		return Shown(DailyLoginPanel.Instance.transform, "Panel container");
	}

	static Transform ShowMailbox()
	{
		Menu.Instance.MailboxButton();
		GameRun.Frames(2);
		return Shown(MailboxPanel.Instance.transform, "Panel container");
	}

	static Transform[] Mails(Transform panel)
	{
		// Inactive children of Content are left out; only active ones count as listed mails, in
		// child order.
		return panel.Find("Messages container/Scroll rect/Mask/Content").Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).ToArray();
	}

	static void ShowBuildPanel(Stand stand)
	{
		// FindObjectOfType returns the first active BuildOrUpgradeStandPanel it finds in the
		// loaded scenes.
		UnityEngine.Object.FindObjectOfType<BuildOrUpgradeStandPanel>().ShowBuildPanel(stand);
	}

	static DailyLoginReward[] SavedRewards()
	{
		// Rewards are read back from the save in table order, so index 0 is the first day.
		return JObject.Parse(SaveGame.GetString("dailyLogin"))["rewards"].ToObject<DailyLoginReward[]>();
	}

	// the live copy of a prefab that a panel instantiated under its owner
	static Transform Shown(Transform owner, string prefab)
	{
		Transform found = null;
		foreach (Transform child in owner)
			if (child.name == prefab + "(Clone)" && child.gameObject.activeInHierarchy) found = child;
		// No matching active clone fails the test here rather than later on a null.
		Assert.NotNull(found);
		return found;
	}
}
