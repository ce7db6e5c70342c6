/*
 * Drives the running game through its menus and panels. Each test registers a fresh player with
 * GameRun.NewPlayer and acts through the same calls or UI components a tap reaches. It then steps
 * frames so coroutines and server replies can finish, and checks scene objects, saved values and
 * the server's stored state. Every read or write of GameRun.Server.State is taken under a lock on
 * that object. Panels are found by the "(Clone)" names their prefabs get, and small reflection
 * helpers build and call non-public Google Play Games types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Rankings, fans battle, the country, reporting a problem; the menu and camera, the debug panel, the scene buttons and
// the Google Play Games pieces.
public class MenusTests
{
	// The panel a manager showed last under its own object (prefabs come in as "<file name>(Clone)").
	static Transform Shown(Component owner, string file)
	{
		// Takes the last active child with the clone name, since an earlier hidden instance of the
		// same prefab may still sit under the manager; it returns null when none is shown.
		return owner.transform.Cast<Transform>().LastOrDefault(t => t.name == file + "(Clone)" && t.gameObject.activeSelf);
	}

	static string Text(Transform row, string name) { return row.Find(name).GetComponent<Text>().text; }

	/// <summary>
	/// Writes a player's stored data directly on the server under the same lock the tests use for
	/// reads, so a ranking fetched afterwards sees the value.
	/// </summary>
	static void SetOnServer(string nick, string key, JToken value)
	{
		lock (GameRun.Server.State)
			GameRun.Server.State.Players[nick].Data[key] = value;
	}

	static List<Transform> Rows(Transform panel)
	{
		// Only children with the clone row name count, in their order under Content, which is the
		// order the tests index by place.
		return panel.Find("Results container/Scroll rect/Mask/Content").Cast<Transform>().Where(t => t.name == "Result container(Clone)").ToList();
	}

	[Fact]
	public void ChoosingCountryFromTheMenuSendsAndSavesItThenShowsTheRanking()
	{
		string nick = GameRun.NewPlayer();
		Menu.Instance.RankingButton();
		GameRun.Frames(5);
		Transform panel = Shown(ChoosingCountry.Instance, "Panel container");
		Dropdown countries = panel.Find("Countries").GetComponent<Dropdown>();
		Button choose = panel.Find("Choose Country").GetComponent<Button>();
		// The choose button stays disabled until a country is picked.
		Assert.False(choose.interactable);
		// Setting Dropdown.value raises its change event, which is what enables the button; the
		// index is found by option text.
		countries.value = countries.options.FindIndex(o => o.text == "Poland");
		Assert.True(choose.interactable);
		choose.onClick.Invoke();
		GameRun.Frames(5);

		// The choice is checked in three places (the live Player, the save and the server's
		// "country_code"), and the flag sprite is then named by the same code.
		Assert.Equal("PL", Player.Instance.countryCode);
		Assert.Equal("PL", SaveGame.GetString("countryCode"));
		lock (GameRun.Server.State)
			Assert.Equal("PL", (string)GameRun.Server.State.Players[nick].Data["country_code"]);
		Assert.True(PanelManager.Instance.IsPanelVisible(Panel.Ranking));
		Assert.True(Menu.Instance.flag.activeSelf);
		Assert.Equal("PL", Menu.Instance.flag.GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void RankingShowsTheServersLadderAndThePlayersOwnPlace()
	{
		string first = GameRun.NewPlayer();
		string second = GameRun.NewPlayer();
		// Both counts are beyond the 32-bit range, with first ahead of second, so the ladder is
		// expected to list them in that order.
		SetOnServer(first, "fans", 2000000000000L);
		SetOnServer(second, "fans", 1000000000000L);

		Ranking.Instance.ShowPanel(RankingType.Fans);
		GameRun.Frames(5);
		Transform panel = Shown(Ranking.Instance, "Panel container");
		List<Transform> rows = Rows(panel);
		Assert.Equal(new[] { first, second }, rows.Take(2).Select(r => Text(r, "Nick or company name")));
		// Row 1 is the current player's own row, because the second NewPlayer call made that
		// player current; its Background is shown, and the own-result row below also says "2.".
		Assert.Equal("2.", Text(rows[1], "Place"));
		Assert.True(rows[1].Find("Background").gameObject.activeSelf);
		Assert.Equal("2.", Text(panel.Find("Results container/Player's result"), "Place"));
		// The open tab's button is disabled, which marks it as selected.
		Assert.False(panel.Find("Tabs container/Fans tab").GetComponent<Button>().interactable);

		// the money tab asks the server again
		panel.Find("Tabs container/Money tab").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		// The panel is looked up again with Shown rather than reusing the earlier reference, as
		// the one shown now may be a new clone.
		Assert.Equal(RankingType.Money, Ranking.Instance.firstOrSelectedTab);
		Assert.False(Shown(Ranking.Instance, "Panel container").Find("Tabs container/Money tab").GetComponent<Button>().interactable);
	}

	[Fact]
	public void CompanyRankingListsCompaniesAndHidesTheOwnRowOfAPlayerWithoutCompany()
	{
		string nick = GameRun.NewPlayer();
		string company = "c" + nick;
		lock (GameRun.Server.State)
		{
			// Company membership exists only on the server here; the player has no company
			// locally, which is the case in which the own-result row is hidden.
			GameRun.Server.State.Companies[company] = new CompanyRecord { Name = company };
			GameRun.Server.State.Players[nick].Company = company;
			GameRun.Server.State.Players[nick].Data["fans"] = 3000000000000L;
		}

		Ranking.Instance.ShowPanel(RankingType.Company);
		GameRun.Frames(5);
		Transform panel = Shown(Ranking.Instance, "Panel container");
		Transform top = Rows(panel)[0];
		Assert.Equal(company, Text(top, "Nick or company name"));
		// Members counts the players the server links to the company, here just this one.
		Assert.Equal("1", Text(top, "Members"));
		Assert.False(panel.Find("Results container/Player's result").gameObject.activeSelf);
	}

	[Fact]
	public void FansBattleRanksCountriesByFansAndMarksThePlayersCountry()
	{
		string nick = GameRun.NewPlayer();
		// The code is set both locally and on the server, and 5,000,000,000,000 fans put South
		// Africa in first place.
		Player.Instance.countryCode = "ZA";
		SetOnServer(nick, "country_code", "ZA");
		SetOnServer(nick, "fans", 5000000000000L);

		Menu.Instance.FansDuelButton();
		GameRun.Frames(5);
		Transform first = Rows(Shown(FansBattle.Instance, "Panel container"))[0];
		Assert.Equal("1.", Text(first, "Place"));
		Assert.Equal("South Africa", Text(first, "Country"));
		Assert.True(first.Find("Background").gameObject.activeSelf);
	}

	[Fact]
	public void AFailingServerShowsTheProblemInsteadOfTheRanking()
	{
		GameRun.NewPlayer();
		// The toggle must be on before SetServerError reads it; ShowPanel then ends in
		// ProblemWithServer instead of Ranking.
		Testing.Instance.serverErrorToggle.isOn = true;
		Testing.Instance.SetServerError();
		Ranking.Instance.ShowPanel(RankingType.Money);
		GameRun.Frames(5);
		Assert.True(PanelManager.Instance.IsPanelVisible(Panel.ProblemWithServer));
		Assert.False(PanelManager.Instance.IsPanelVisible(Panel.Ranking));
	}

	[Fact]
	public void ReportingAProblemSendsTheDescriptionEmailAndSave()
	{
		string nick = GameRun.NewPlayer();
		SettingsPanel.Instance.ShowPanel();
		GameRun.Frames(2);
		Shown(SettingsPanel.Instance, "Panel container").Find("Report problem").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		Transform panel = Shown(ReportProblem.Instance, "Report problem");
		Button send = panel.Find("Report problem").GetComponent<Button>();
		Assert.False(send.interactable);
		InputField description = panel.Find("Description InputField").GetComponent<InputField>();
		description.text = "Cars vanish";
		// Setting the text alone does not re-check the send button; the end-edit event does.
		description.onEndEdit.Invoke(description.text);
		panel.Find("Email InputField").GetComponent<InputField>().text = "me@example.com";
		Assert.True(send.interactable);
		send.onClick.Invoke();
		GameRun.Frames(5);

		JObject report;
		lock (GameRun.Server.State)
			report = GameRun.Server.State.ErrorReports.Last(r => (string)r["nick"] == nick);
		// The sent description holds the typed text, a space, the email and a space before further
		// text, so only its start is compared.
		Assert.StartsWith("Cars vanish me@example.com ", (string)report["description"]);
		// data_dump holds save data that SaveGame parses back, and its nick must match the sender.
		Assert.Equal(nick, (string)SaveGame.Instance.GetSaveGameData((string)report["data_dump"]).dictionary["nick"]);
		Transform result = Shown(ReportProblemResultPanel.Instance, "Report problem result");
		Assert.True(result.Find("Thank you information").gameObject.activeSelf);
		Assert.False(result.Find("Something went wrong information").gameObject.activeSelf);
	}

	[Fact]
	public void AnEmptyDescriptionCantBeSent()
	{
		GameRun.NewPlayer();
		ReportProblem.Instance.ShowPanel();
		GameRun.Frames(2);
		Transform panel = Shown(ReportProblem.Instance, "Report problem");
		InputField description = panel.Find("Description InputField").GetComponent<InputField>();
		Button send = panel.Find("Report problem").GetComponent<Button>();
		// Only onEndEdit is invoked, with no text set, so the button follows the value passed to
		// the event: "x" enables it and "" disables it again.
		description.onEndEdit.Invoke("x");
		Assert.True(send.interactable);
		description.onEndEdit.Invoke("");
		Assert.False(send.interactable);
	}

	[Fact]
	public void AKnownProblemIsReportedOnlyOnceAndRemembered()
	{
		string nick = GameRun.NewPlayer();
		// Three reports of the same problem, the last after a restart on the same PlayerPrefs
		// file, must leave exactly one server report, so the sent mark has to survive in the save.
		ReportProblem.Instance.ReportKnownProblem(Problem.Ranking);
		GameRun.Frames(5);
		ReportProblem.Instance.ReportKnownProblem(Problem.Ranking);
		GameRun.Frames(5);
		GameRun.Restart();
		ReportProblem.Instance.ReportKnownProblem(Problem.Ranking);
		GameRun.Frames(5);
		lock (GameRun.Server.State)
			Assert.Single(GameRun.Server.State.ErrorReports, r => (string)r["nick"] == nick && (string)r["description"] == "Ranking");
	}

	[Fact]
	public void EachMenuButtonOpensItsPanel()
	{
		GameRun.NewPlayer();
		// Each pair is a menu action and the panel it must open; closing each panel after its
		// check lets the next one open from the plain game view.
		var buttons = new (Action tap, Panel panel)[]
		{
			(Menu.Instance.ProductionButton, Panel.AllCars), (Menu.Instance.RawMaterialsButton, Panel.RawMaterials),
			(Menu.Instance.DailyLoginButton, Panel.DailyLogin), (Menu.Instance.TasksButton, Panel.SelectTask),
			(Menu.Instance.CompanyButton, Panel.ListOfCompanies), (Menu.Instance.AchievementsButton, Panel.Achievements),
			(Menu.Instance.BonusesButton, Panel.Bonuses), (Menu.Instance.HumanResourcesButton, Panel.AllWorkers),
			(Menu.Instance.MailboxButton, Panel.Mailbox), (Menu.Instance.MapButton, Panel.Map),
		};
		foreach (var (tap, panel) in buttons)
		{
			tap();
			GameRun.Frames(3);
			Assert.True(PanelManager.Instance.IsPanelVisible(panel), panel + " is not shown");
			PanelManager.Instance.TryToClosePanel(panel);
		}
	}

	[Fact]
	public void TheSideMenusSlideInAndOut()
	{
		GameRun.NewPlayer();
		Menu menu = Menu.Instance;
		// The starting positions are the hidden state; one move per side shifts each menu 74.5
		// units inward within three frames, and a second move brings it back.
		Vector3 left = menu.leftMenu.transform.localPosition, right = menu.rightMenu.transform.localPosition;
		menu.MoveLeftPanel();
		menu.MoveRightPanel();
		GameRun.Frames(3);
		Assert.Equal(left.x + 74.5f, menu.leftMenu.transform.localPosition.x, 3);
		Assert.Equal(right.x - 74.5f, menu.rightMenu.transform.localPosition.x, 3);
		Assert.All(menu.leftMenuButtons.Concat(menu.rightMenuButtons), b => Assert.True(b.interactable, b.name));
		Assert.True(menu.leftMenuVisibleButton.activeSelf);
		Assert.False(menu.leftMenuHiddenButton.activeSelf);

		menu.MoveLeftPanel();
		menu.MoveRightPanel();
		GameRun.Frames(3);
		Assert.Equal(left.x, menu.leftMenu.transform.localPosition.x, 3);
		Assert.Equal(right.x, menu.rightMenu.transform.localPosition.x, 3);
		Assert.All(menu.leftMenuButtons.Concat(menu.rightMenuButtons), b => Assert.False(b.interactable, b.name));
		Assert.True(menu.leftMenuHiddenButton.activeSelf);
	}

	static void Drag(float fromX, float toX)
	{
		// Input.touches is assigned directly: one frame sees a Began touch at fromX, the next a
		// Moved touch at toX at the same height, then no touches, ending the drag.
		Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(fromX, 500f) } };
		GameRun.Frames(1);
		Input.touches = new[] { new Touch { phase = TouchPhase.Moved, position = new Vector2(toX, 500f) } };
		GameRun.Frames(1);
		Input.touches = new Touch[0];
	}

	[Fact]
	public void TheCameraZoomsInAndIsDraggedAroundTheFactory()
	{
		var errors = new List<string>();
		// Only exceptions whose stack trace mentions CameraSettings are collected, and only while
		// the scene starts up.
		Application.LogCallback log = (message, stack, type) => { if (type == LogType.Exception && stack.Contains("CameraSettings")) errors.Add(message); };
		Application.logMessageReceived += log;
		try { GameRun.NewPlayer(); }
		finally { Application.logMessageReceived -= log; }
		Assert.Empty(errors);

		Camera camera = Camera.main;
		CameraSettings.Instance.ZoomIn();
		// One zoom-in step takes the orthographic size from 5 to 4.5; dragging 50 pixels left then
		// moves the camera 0.5 units right.
		Assert.Equal(4.5f, camera.orthographicSize);
		Drag(500f, 450f);
		Assert.Equal(0.5f, camera.transform.localPosition.x, 3);

		CameraSettings.Instance.ZoomOut();
		Assert.Equal(5f, camera.orthographicSize);
		// Zooming back out to 5 also returns the camera to its centre at z = -10.
		Assert.Equal(new Vector3(0f, 0f, -10f), camera.transform.localPosition);
	}

	[Fact]
	public void TheCameraStaysWithinTheFactoryAtItsZoomAndStillUnderAPanel()
	{
		GameRun.NewPlayer();
		Camera camera = Camera.main;
		CameraSettings.Instance.ZoomIn();
		Drag(1000f, 0f);
		// A 1000-pixel drag is held at 0.9 at this zoom; after a second zoom-in the same drag
		// reaches 1.8.
		Assert.Equal(0.9f, camera.transform.localPosition.x, 3);

		// deeper in, it goes further
		CameraSettings.Instance.ZoomIn();
		Drag(1000f, 0f);
		Assert.Equal(1.8f, camera.transform.localPosition.x, 3);

		SettingsPanel.Instance.ShowPanel();
		GameRun.Frames(2);
		Drag(0f, 1000f);
		// With the settings panel open the drag has no effect, and the camera stays at 1.8.
		Assert.Equal(1.8f, camera.transform.localPosition.x, 3);
	}

	[Fact]
	public void TheDebugPanelAddsMoneyCrystalsAndPrestige()
	{
		GameRun.NewPlayer();
		Testing.Instance.AddMoney(1000);
		Testing.Instance.SubtractMoney(300);
		Testing.Instance.AddCrystals(5);
		Testing.Instance.AddPrestige();
		GameRun.Frames(10);
		// The asserted 10700 equals a new player's money plus 1000 minus 300, which puts the
		// starting money at 10000; likewise 30 crystals minus the 5 added leaves 25 at the start.
		Assert.Equal(10700UL, Player.Instance.money);
		Assert.Equal(30L, Player.Instance.crystals);
		Assert.Equal(1, Player.Instance.prestige);
		Assert.Equal(10700UL, SaveGame.GetUlong("money"));
	}

	[Fact]
	public void TheDebugPanelBuildsAndUpgradesEverythingAndHiresEveryone()
	{
		GameRun.NewPlayer();
		Testing.Instance.BuildAllStands();
		Testing.Instance.UpgradeStands();
		Testing.Instance.EmployAllWorkers();
		GameRun.Frames(5);
		Assert.All(ProductionController.Instance.stands, s => Assert.NotEqual(StandState.Hidden, s.state));
		Assert.All(ProductionController.Instance.stands, s => Assert.Equal(1, s.level));
		// The expected worker count is (numberOfShifts + 1) × (numberOfStands + 1); with 2 and 4
		// that would be 3 × 5 = 15.
		Assert.Equal((ProductionController.Instance.numberOfShifts + 1) * (ProductionController.Instance.numberOfStands + 1), HumanResources.data.employedWorkers.Count);
	}

	[Fact]
	public void TheDebugPanelsSingleTapFinishesAPartWithOneTap()
	{
		GameRun.NewPlayer();
		Testing.Instance.BuildAllStands();
		Testing.Instance.singleTapToggle.isOn = true;
		Testing.Instance.SetSingleTap();
		Stand first = ProductionController.Instance.GetStand(1);
		// Stand 1 gets one lot of raw materials at the storehouse's price; 15 seconds, which is
		// 150 frames of 0.1 s, lets it reach production.
		Storehouse.Instance.AddRawMaterialsToStand(1, 1, Storehouse.Instance.GetPriceForBuyingMaterials(1, 1));
		GameRun.Seconds(15);
		Assert.Equal(StandState.Production, first.state);
		// With single tap on, one tap is needed, so a single TapByPlayer finishes a unit.
		Assert.Equal(1, first.data.productionTapsNeeded);
		first.TapByPlayer();
		Assert.Equal(1, first.unitsProduced);
	}

	[Fact]
	public void TheDebugPanelMovesTimeOnADayOrAShift()
	{
		GameRun.NewPlayer();
		// Clock pins the time to 10:00 on a fixed day; ChangeShifts then adds 8 hours and moves
		// the shift on by one modulo 3, and AddDay adds 24 more, 32 hours in all.
		GameRun.Clock(10);
		DateTime start = Player.Instance.dateTime;
		int shift = ProductionController.Instance.shift;
		Testing.Instance.ChangeShifts();
		GameRun.Frames(2);
		Assert.Equal(start.AddHours(8), Player.Instance.dateTime);
		Assert.Equal((shift + 1) % 3, ProductionController.Instance.shift);
		Testing.Instance.AddDay();
		GameRun.Frames(2);
		Assert.Equal(start.AddHours(32), Player.Instance.dateTime);
	}

	[Fact]
	public void TheShorterTimesSwitchHoldsEachServerRequestBackTenSeconds()
	{
		GameRun.NewPlayer();
		Player.Instance.countryCode = "PL";
		Testing.Instance.shorterTimeToggle.isOn = true;
		Testing.Instance.SetShorterTime();
		// The switch is turned off in finally so the delay does not carry into later tests, which
		// run one after another in the same process.
		try
		{
			Assert.True(Testing.Instance.shorterTime);
			Menu.Instance.FansDuelButton();
			// After 9 seconds the panel is still hidden and after 21 seconds in all it is shown,
			// which places the delay at about ten seconds.
			GameRun.Seconds(9);
			Assert.False(PanelManager.Instance.IsPanelVisible(Panel.FansBattle));
			GameRun.Seconds(12);
			Assert.True(PanelManager.Instance.IsPanelVisible(Panel.FansBattle));
		}
		finally
		{
			Testing.Instance.shorterTimeToggle.isOn = false;
			Testing.Instance.SetShorterTime();
		}
		Assert.False(Testing.isDelayForApiOn);
	}

	[Fact]
	public void TheDebugPanelResetsTheSaveBackToRegistration()
	{
		GameRun.NewPlayer();
		// Resetting the save sends the game back to Register and removes the saved nick key.
		Testing.Instance.ResetSavegame();
		GameRun.Frames(5);
		Assert.Equal("Register", SceneManager.GetActiveScene().name);
		Assert.False(PlayerPrefs.HasKey("savegame nick"));
	}

	[Fact]
	public void TheDebugPanelLeavesTheCompany()
	{
		GameRun.NewPlayer();
		Player.Instance.company = "Some company";
		SaveGame.SaveString("company", "Some company", false);
		Testing.Instance.LeaveCompany();
		Assert.Equal(string.Empty, Player.Instance.company);
		Assert.Equal(string.Empty, SaveGame.GetString("company"));
	}

	[Fact]
	public void TheLoginButtonLoadsTheGameSceneAnew()
	{
		GameRun.NewPlayer();
		Player player = Player.Instance;
		// Player.Instance is a different object afterwards, which shows the Game scene was loaded
		// again rather than kept.
		UnityEngine.Object.FindObjectOfType<MenuController>().LoginClick();
		GameRun.Frames(3);
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		Assert.NotSame(player, Player.Instance);
	}

	static object Make(Type type, params object[] args)
	{
		// Creates an instance through any constructor, public or not, that matches the given
		// arguments.
		return Activator.CreateInstance(type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, args, null);
	}

	static object Call(object target, string method, params object[] args)
	{
		// A Type passed as target means a static call: the method is looked up on that type and
		// invoked with a null instance.
		Type type = target as Type ?? target.GetType();
		return type.GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
			.Invoke(target is Type ? null : target, args);
	}

	static void Set(object target, string field, object value)
	{
		// Only non-public instance fields are searched, which is where the nested bridge and
		// enumerator types hold their state.
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
	}

	[Fact]
	public void TheGooglePlayGamesPiecesAnswerWhatThePlatformGives()
	{
		// taking a turn hands the match with its data to the next participant
		Type client = typeof(GooglePlayGames.Native.NativeTurnBasedMultiplayerClient);
		object multiplayer = Make(client, new GooglePlayGames.Native.NativeClient(), new GooglePlayGames.Native.PInvoke.TurnBasedManager());
		var me = new GooglePlayGames.Native.PInvoke.MultiplayerParticipant("p1", "local-player");
		var other = new GooglePlayGames.Native.PInvoke.MultiplayerParticipant("p2", "other");
		var match = new GooglePlayGames.Native.PInvoke.NativeTurnBasedMatch("match", me, other);
		var results = new List<bool>();
		// The bridge's fields are filled by hand; handing the turn to the match's other
		// participant returns true, stores the data and makes that participant pending, while a
		// stranger gets false.
		object turn = Make(client.GetNestedType("TakeTurnBridge", System.Reflection.BindingFlags.NonPublic));
		Set(turn, "data", new byte[] { 7 });
		Set(turn, "callback", new Action<bool>(results.Add));
		Set(turn, "client", multiplayer);
		Call(turn, "TakeTurnWithParticipant", other, match);
		Assert.Equal(new[] { true }, results);
		Assert.Equal(new byte[] { 7 }, match.Data);
		Assert.Same(other, match.PendingParticipant);
		Call(turn, "TakeTurnWithParticipant", new GooglePlayGames.Native.PInvoke.MultiplayerParticipant("p3", "stranger"), match);
		Assert.Equal(new[] { true, false }, results);

		// the wait for the user id goes on until the signed-in player has one
		var user = GooglePlayGames.PlayGamesPlatform.Instance.localUser;
		// The authenticated flag is flipped through its property and restored afterwards; while it
		// is false, MoveNext keeps waiting without a callback, and once it is true the next
		// MoveNext ends the wait after exactly one callback.
		var signedIn = user.GetType().GetProperty("authenticated");
		bool wasSignedIn = user.authenticated;
		signedIn.SetValue(user, false);
		int calls = 0;
		var wait = (System.Collections.IEnumerator)Make(client.GetNestedType("WaitForUserIdEnumerator", System.Reflection.BindingFlags.NonPublic));
		Set(wait, "callback", new Action(() => calls++));
		Set(wait, "client", multiplayer);
		Assert.True(wait.MoveNext() && wait.MoveNext());
		Assert.Equal(0, calls);
		signedIn.SetValue(user, true);
		Assert.False(wait.MoveNext());
		Assert.Equal(1, calls);
		signedIn.SetValue(user, wasSignedIn);

		// the iOS configuration keeps the client id it is given
		Type ios = typeof(GooglePlayGames.Native.PInvoke.PlatformConfiguration).Assembly.GetType("GooglePlayGames.Native.PInvoke.IosPlatformConfiguration")
			?? typeof(Player).Assembly.GetType("GooglePlayGames.Native.PInvoke.IosPlatformConfiguration");
		var configuration = (GooglePlayGames.Native.PInvoke.PlatformConfiguration)Call(ios, "Create");
		Call(configuration, "SetClientId", "client-id");
		// The client id is read back through the native wrapper from the configuration's own
		// pointer.
		Assert.Equal("client-id", GooglePlayGames.Native.Cwrapper.IosPlatformConfiguration.IosPlatformConfiguration_ClientID(configuration.SelfPtr()));

		// the player's stats come back as the Java call answers: no object off a device
		var stats = new Com.Google.Android.Gms.Games.Stats.StatsObject(new IntPtr(1));
		var pending = stats.loadPlayerStats(new Com.Google.Android.Gms.Common.Api.GoogleApiClient(new IntPtr(2)), false);
		Assert.Equal(IntPtr.Zero, pending.RawObject);
	}

	[Fact]
	public void TheDebugPanelAddsAndSellsCars()
	{
		GameRun.NewPlayer();
		// Two cars are added; within 3 seconds both are listed, and up to 90 one-second steps then
		// give them time to park.
		Testing.Instance.AddCars(2);
		GameRun.Seconds(3);
		Assert.Equal(2, Parking.Instance.parkingCars.Count);
		// they drive in to their spots (a car waits while the road ahead is taken)
		for (int s = 0; s < 90 && Parking.Instance.parkingCars.Count(c => c.state == ParkingCarState.Parked) < 2; s++)
			GameRun.Seconds(1);
		Assert.Equal(2, Parking.Instance.parkingCars.Count(c => c.state == ParkingCarState.Parked));
		ulong money = Player.Instance.money;
		Testing.Instance.SellCars(1);
		GameRun.Frames(2);
		Assert.True(Player.Instance.money > money);
		// Selling one car pays out and sends that car away while the other stays parked.
		Assert.Single(Parking.Instance.parkingCars, c => c.isMovingAway);
		Assert.Single(Parking.Instance.parkingCars, c => c.state == ParkingCarState.Parked);
	}
}
