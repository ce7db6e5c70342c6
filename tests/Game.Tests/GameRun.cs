using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the start does: the server stand-in on a free port, a fresh PlayerPrefs file,
// the host's scenes, frames of game time.
public static class GameRun
{
	/// <summary>
	/// Started once and shared by every test in the run, so server state left by earlier tests is
	/// still there; tests run one at a time.
	/// </summary>
	static GameServerApp server;

	public static GameServerApp Server
	{
		get
		{
			if (server == null)
			{
				// Port 0 lets the system pick a free port.
				server = GameServerHost.Start(0);
				// Set before any scene loads, so the game reads this URL on its first request.
				Environment.SetEnvironmentVariable("GAME_API_URL", server.BaseUrl);
				GameScenes.Register();
			}
			return server;
		}
	}

	// A first start with no save: ends in the "Register" scene.
	public static void FirstStart()
	{
		// Only forces the getter, so the server and GAME_API_URL exist before the engine is reset
		// and the first scene loads.
		Server.ToString();
		Engine.Reset();
		// Only a file under the temp folder is deleted, so a prefs file elsewhere is never
		// removed.
		if (PlayerPrefs.FilePath.StartsWith(Path.GetTempPath()))
			File.Delete(PlayerPrefs.FilePath);
		// A new file per start, so no save from an earlier test carries over.
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");
		Restart();
	}

	// The program started again on the same PlayerPrefs file.
	public static void Restart()
	{
		Engine.Reset();
		// Set again after Engine.Reset so the restart keeps the file the earlier run saved to.
		PlayerPrefs.FilePath = PlayerPrefs.FilePath;
		SceneManager.LoadScene(GameScenes.First);
		// Ten frames of 0.1 s give the first scene one second of game time to settle.
		Frames(10);
	}

	// A new player registered through the Register scene, in the "Game" scene.
	public static string NewPlayer()
	{
		FirstStart();
		// "p" plus 10 hex digits gives an 11-character nick that is unique on the shared server.
		string nick = "p" + Guid.NewGuid().ToString("N").Substring(0, 10);
		LoginManager.Instance.nickInputField.text = nick;
		LoginManager.Instance.ProcessRegistrationClick();
		Frames(10);
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		return nick;
	}

	// The game clock set to that hour of a fixed day, saved and taken up at once as its tick takes it up:
	// the shift is worked out from it, hours from a shift change, not from the device's local time.
	public static void Clock(int hour)
	{
		// A fixed date keeps results independent of today's date.
		Player.Instance.dateTime = new DateTime(2026, 12, 10, hour, 0, 0);
		Player.Instance.SaveDateTime(Player.Instance.dateTime);
		// Called directly so the shift matches the new clock at once instead of on the next tick.
		ProductionController.Instance.UpdateShift(Player.Instance.dateTime);
	}

	// All five stands built at once, their time skipped for crystals, with money to spare.
	public static void BuildAllStands()
	{
		Player.AddMoney(10000000);
		Player.AddCrystals(100);
		foreach (Stand stand in ProductionController.Instance.stands)
		{
			stand.StartBuilding();
			stand.SkipUpgradeTime();
			Frames(2);
		}
	}

	// A candidate for the stand and shift hired as the recruitment panel's Employ does.
	public static Worker Hire(string standName, int shift)
	{
		HumanResources.Instance.SelectShift(shift);
		HumanResources.Instance.RecruitmentDepartment(standName);
		// Candidates paid for with crystals are skipped; First throws if no other candidate is
		// offered.
		Worker worker = HumanResources.Instance.GetWorkersForStandAndShift().First(w => !w.hiredByPayingCrystals);
		HumanResources.Instance.EmployWorker(worker);
		PanelManager.Instance.TryToClosePanel(Panel.RecruitmentDepartment);
		Frames(2);
		return worker;
	}

	// The errors and exceptions the game logs while it runs.
	public static List<string> Errors(Action run)
	{
		List<string> errors = new List<string>();
		// Warnings and plain logs are ignored; each entry is the message followed by its stack.
		Application.LogCallback log = (condition, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(condition + "\n" + stack); };
		Application.logMessageReceived += log;
		try { run(); }
		finally { Application.logMessageReceived -= log; }
		return errors;
	}

	public static void Frames(int n) { Engine.RunFrames(n, 0.1f); }

	/// <summary>
	/// Rounded up to whole 0.1 s frames: 0.25 s runs 3 frames, i.e. 0.3 s.
	/// </summary>
	public static void Seconds(float seconds) { Engine.RunFrames((int)Math.Ceiling(seconds / 0.1f), 0.1f); }
}
