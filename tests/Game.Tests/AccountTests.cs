/*
 * Checks the account flow of the game end to end: first start and registration, refused nicks,
 * restarting with saved state, import of older prefs, late registration, connection failure
 * panels, the game clock and the check on device time. Each test drives the game through GameRun,
 * which starts or restarts it and runs frames or seconds. It then reads both the game's singletons
 * and the server's records, which are looked up under a lock on GameRun.Server.State. Tests that
 * change settings shared by the process, such as internet reachability, GAME_API_URL or the server
 * clock, put them back in finally blocks so later tests see the defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AccountTests
{
	/// <summary>
	/// Returns the server's record for a nick, or null when the server has none, looking it up
	/// while holding the lock on the server state.
	/// </summary>
	static PlayerRecord ServerPlayer(string nick)
	{
		lock (GameRun.Server.State)
			return GameRun.Server.State.Players.TryGetValue(nick, out PlayerRecord p) ? p : null;
	}

	/// <summary>
	/// Registers a nick straight through the server's HTTP API with migration 0, outside the game,
	/// so the nick exists on the server before the game sees it. EnsureSuccessStatusCode makes any
	/// non-success status fail the test. The nick goes into the JSON text unescaped, so callers
	/// pass only letters and digits.
	/// </summary>
	static void RegisterOnServer(string nick)
	{
		using (HttpClient http = new HttpClient())
			http.PostAsync(GameRun.Server.BaseUrl + "/v1/register", new StringContent("{\"nick\":\"" + nick + "\",\"migration\":0}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
	}

	/// <summary>
	/// A first start lands on the Register scene; NewPlayer then registers a fresh nick, which
	/// starts with 10000 money and 25 crystals.
	/// </summary>
	[Fact]
	public void FirstStartGoesToRegisterAndRegistrationReachesGame()
	{
		GameRun.FirstStart();
		Assert.Equal("Register", SceneManager.GetActiveScene().name);

		string nick = GameRun.NewPlayer();
		Assert.Equal(nick, Player.Instance.nick);
		Assert.Equal(10000UL, Player.Instance.money);
		Assert.Equal(25L, Player.Instance.crystals);

		// the token is kept encrypted and later requests carry it
		string token = ServerPlayer(nick).Token;
		// The saved authToken decrypts with XORCipher to the server's token, but the saved text is
		// not the token itself.
		Assert.Equal(token, XORCipher.Decrypt(SaveGame.GetString("authToken")));
		Assert.NotEqual(token, SaveGame.GetString("authToken"));
		// SavePlayersFans sends a request, and the five frames let it reach the server before fans
		// is read back.
		ApiManager.Instance.SavePlayersFans();
		GameRun.Frames(5);
		Assert.NotNull(ServerPlayer(nick).Data["fans"]);
	}

	/// <summary>
	/// 'ab' is refused as under 3 characters and leaves no player 'ab' on the server. A nick
	/// already registered through RegisterOnServer is refused with its own message. In both cases
	/// the scene stays Register and no authToken is saved.
	/// </summary>
	[Fact]
	public void ShortOrTakenNickShowsItsMessageAndRegistersNothing()
	{
		// A 't' plus 8 random hex digits keeps the nick clear of other tests sharing the server.
		string taken = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
		RegisterOnServer(taken);
		GameRun.FirstStart();

		LoginManager.Instance.nickInputField.text = "ab";
		LoginManager.Instance.ProcessRegistrationClick();
		GameRun.Frames(5);
		Assert.Equal("Nick powinien składać się przynajmniej z 3 znaków.", LoginManager.Instance.errorText.text);
		Assert.Null(ServerPlayer("ab"));

		LoginManager.Instance.nickInputField.text = taken;
		LoginManager.Instance.ProcessRegistrationClick();
		GameRun.Frames(5);
		Assert.Equal("Ten nick jest już zajęty.", LoginManager.Instance.errorText.text);
		Assert.Equal("Register", SceneManager.GetActiveScene().name);
		Assert.Null(SaveGame.GetString("authToken", null));
	}

	/// <summary>
	/// Five crystals on top of the starting 25 give the 30 seen after Restart, which shows the
	/// state was saved and loaded back. ForceInstantCommit is called so the change is saved before
	/// the restart.
	/// </summary>
	[Fact]
	public void SavedPlayerGetsServerTimeAndLoadsGameWithSavedState()
	{
		string nick = GameRun.NewPlayer();
		Player.AddCrystals(5);
		SaveGame.Instance.ForceInstantCommit();
		DateTime serverNow;
		// The server's own time is taken under the lock so the game's serverDateTime can be
		// checked against it to within 5 seconds, and checked to be UTC.
		lock (GameRun.Server.State)
			serverNow = GameRun.Server.State.Now;

		GameRun.Restart();
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		Assert.Equal(nick, Player.Instance.nick);
		Assert.Equal(30L, Player.Instance.crystals);
		Assert.True(Math.Abs((ApiManager.Instance.serverDateTime.Value - serverNow).TotalSeconds) < 5);
		Assert.Equal(DateTimeKind.Utc, ApiManager.Instance.serverDateTime.Value.Kind);

		// a new game starts over
		SaveGame.ClearSavedGame();
		GameRun.Restart();
		Assert.Equal("Register", SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Fills PlayerPrefs with the keys an older game version used, then restarts. The game must
	/// import nick, money and crystals, turn bonus level 2 into the 0.8 build-time factor, and
	/// register the nick again, which the new token differing from the old one proves.
	/// </summary>
	[Fact]
	public void OldGameVersionDataIsImportedAndRegisteredWithMigration()
	{
		string nick = "o" + Guid.NewGuid().ToString("N").Substring(0, 8);
		RegisterOnServer(nick);
		string oldToken = ServerPlayer(nick).Token;
		GameRun.FirstStart();
		PlayerPrefs.SetString("Nick", nick);
		PlayerPrefs.SetString("Monety", "5000");
		PlayerPrefs.SetString("WalutaString", "7");
		JObject prefs = JObject.Parse(File.ReadAllText(PlayerPrefs.FilePath)); // the old game kept bonus levels as ints
		prefs["Zmniejsz czas budowy permanentnie"] = 2;
		File.WriteAllText(PlayerPrefs.FilePath, prefs.ToString());
		GameRun.Restart();
		// Extra frames let the registration request made during the import finish.
		GameRun.Frames(10);

		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		Assert.Equal(nick, Player.Instance.nick);
		Assert.Equal(5000UL, Player.Instance.money);
		Assert.Equal(7L, Player.Instance.crystals);
		Assert.Equal(0.8f, Bonuses.Instance.GetReduceConstrucionTime());
		string token = ServerPlayer(nick).Token;
		Assert.NotEqual(oldToken, token);
		Assert.Equal(token, XORCipher.Decrypt(SaveGame.GetString("authToken")));
	}

	/// <summary>
	/// A saved game with a nick but no authToken: after Restart the game registers the saved nick,
	/// a fresh one the server has never seen, and sends the saved country code and fans with it.
	/// </summary>
	[Fact]
	public void SavedPlayerWithoutTokenIsRegisteredLateWithHisData()
	{
		string nick = GameRun.NewPlayer();
		Player.Instance.countryCode = "PL";
		SaveGame.SaveString("countryCode", "PL");
		string late = "l" + Guid.NewGuid().ToString("N").Substring(0, 8);
		SaveGame.SaveString("nick", late);
		// Removing authToken after saving a new nick is what sends the restart down the late
		// registration path.
		SaveGame.Instance.Remove("authToken");
		SaveGame.Instance.ForceInstantCommit();

		GameRun.Restart();
		GameRun.Frames(10);

		PlayerRecord p = ServerPlayer(late);
		Assert.NotNull(p);
		Assert.Equal(p.Token, XORCipher.Decrypt(SaveGame.GetString("authToken")));
		Assert.Equal("PL", (string)p.Data["country_code"]);
		Assert.NotNull(p.Data["fans"]);
	}

	/// <summary>
	/// No reachability shows NoInternetConnection and hides the ranking button. An API address
	/// where nothing answers shows ProblemWithServer instead while playing. At start, that address
	/// leaves the game on the first scene with ProblemWithServer and no logged errors, and the next
	/// start with the address back reaches Game.
	/// </summary>
	[Fact]
	public void NoInternetAndServerProblemsShowTheirPanels()
	{
		GameRun.NewPlayer();
		try
		{
			Application.internetReachability = NetworkReachability.NotReachable;
			GameRun.Restart();
			Assert.True(PanelManager.Instance.IsPanelVisible(Panel.NoInternetConnection));
			Assert.False(NoInternetConnection.Instance.isOnline);
			Assert.False(Menu.Instance.rightMenuButtons.Find(b => b.name == "Ranking button").gameObject.activeSelf);
		}
		finally
		{
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		// the internet is there but the server does not answer
		GameRun.Restart();
		Assert.False(PanelManager.Instance.IsPanelVisible(Panel.NoInternetConnection));
		try
		{
			// Port 9 on the local machine serves as an address where nothing is expected to
			// answer, so the ranking request fails.
			Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:9");
			Ranking.Instance.ShowPanel(RankingType.Money);
			GameRun.Frames(10);
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_API_URL", GameRun.Server.BaseUrl);
		}
		Assert.True(PanelManager.Instance.IsPanelVisible(Panel.ProblemWithServer));
		Assert.False(PanelManager.Instance.IsPanelVisible(Panel.NoInternetConnection));

		// the server does not answer at the start: the panel shows on Loading, the next start goes on
		SaveGame.Instance.ForceInstantCommit();
		Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:9");
		List<string> errors;
		try
		{
			// GameRun.Errors returns the errors collected while the action runs, so the failed
			// start can be checked to log none.
			errors = GameRun.Errors(() => { GameRun.Restart(); GameRun.Frames(10); });
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_API_URL", GameRun.Server.BaseUrl);
		}
		Assert.Empty(errors);
		Assert.Equal(GameScenes.First, SceneManager.GetActiveScene().name);
		Assert.True(PanelManager.Instance.IsPanelVisible(Panel.ProblemWithServer));
		GameRun.Restart();
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// For each shift start the time is set 1 minute 30 seconds before it. Trace for 14: from
	/// 13:58:30, after 15 s a tick gives 13:59:30, still shift 0, which is (1+2)%3; after 16 s more
	/// the next tick gives 14:00:30 and shift 1. The last round ends at 22:00 in shift 2, whose top
	/// bar icon is the moon.
	/// </summary>
	[Fact]
	public void ClockRunsAndShiftsChangeAtSixFourteenAndTwentyTwo()
	{
		GameRun.NewPlayer();
		GameRun.Seconds(2);
		foreach ((int hour, int shift) in new[] { (6, 0), (14, 1), (22, 2) })
		{
			// the clock's next tick (a game minute every 15 s) takes the set time up: the shift before, whatever the real hour
			Player.Instance.dateTime = new DateTime(2026, 12, 10, hour - 1, 58, 30);
			GameRun.Seconds(15);
			Assert.Equal(hour - 1, Player.Instance.dateTime.Hour);
			Assert.Equal((shift + 2) % 3, ProductionController.Instance.shift);
			GameRun.Seconds(16);
			Assert.Equal(hour, Player.Instance.dateTime.Hour);
			Assert.Equal(shift, ProductionController.Instance.shift);
			Assert.StartsWith(hour + ":0", TopBar.Instance.date.text);
		}
		Assert.Equal("moon", TopBar.Instance.shift.sprite.name);
		Assert.Contains("10", TopBar.Instance.money.text);
	}

	/// <summary>
	/// The server clock runs 3 hours ahead of the device for the whole test. After registering and
	/// one resume through SendApplicationPause(false) the player is not yet flagged; after the
	/// second resume the server's record has is_cheater true. The clock is reset in finally so
	/// other tests see real time.
	/// </summary>
	[Fact]
	public void DeviceClockFarFromServerThreeTimesMarksCheater()
	{
		lock (GameRun.Server.State)
			GameRun.Server.State.Clock = () => DateTime.UtcNow.AddHours(3);
		string nick = null;
		try
		{
			nick = GameRun.NewPlayer();
			GameRun.Frames(5);
			Engine.SendApplicationPause(false);
			GameRun.Frames(5);
			Assert.Null(ServerPlayer(nick).Data["is_cheater"]);
			Engine.SendApplicationPause(false);
			GameRun.Frames(5);
		}
		finally
		{
			lock (GameRun.Server.State)
				GameRun.Server.State.Clock = () => DateTime.UtcNow;
		}
		Assert.True((bool)ServerPlayer(nick).Data["is_cheater"]);
	}
}
