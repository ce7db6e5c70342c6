/*
 * Tests for the settings panel that drive the game through its buttons and through GameRun's frame
 * and restart helpers, then check the scene, the player, the saved strings and the audio.
 * OpenSettings, Tap and CloudFromSettings form the usual path: open the panel, tap, then look the
 * panel up again by its clone name, since Shown returns only the last active copy. Each cloud test
 * runs inside WithCloudFolder, so the environment variable SAVEDGAMES_PATH points at a fresh
 * folder and is cleared afterwards. Tests that change the static language reset it to English
 * before they finish.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The settings panel: sound, music, language, a new game, leaving the game; the cloud save (Google Play Games saved games).
public class SettingsTests
{
	static Transform Shown(Component owner, string file)
	{
		// Instantiated copies are named after their prefab plus "(Clone)". This takes the last
		// active one in sibling order and returns null if none is shown.
		return owner.transform.Cast<Transform>().LastOrDefault(t => t.name == file + "(Clone)" && t.gameObject.activeSelf);
	}

	static Transform OpenSettings()
	{
		SettingsPanel.Instance.ShowPanel();
		// Two frames let the panel appear before it is looked up.
		GameRun.Frames(2);
		return Shown(SettingsPanel.Instance, "Panel container");
	}

	// A tap: only an interactable button takes it.
	static void Tap(Transform panel, string button)
	{
		Button tapped = panel.Find(button).GetComponent<Button>();
		Assert.True(tapped.interactable, button + " is not interactable");
		tapped.onClick.Invoke();
		GameRun.Frames(2);
	}

	// Settings' Save or Load button, then Yes to the question.
	static void CloudFromSettings(string button)
	{
		Tap(OpenSettings(), button);
		// The same confirmation panel is used for Save and for Load.
		Tap(Shown(SettingsPanel.Instance, "Load Save from cloud question"), "Yes");
		// Five more frames give the cloud save or load time to finish before the test checks
		// anything.
		GameRun.Frames(5);
	}

	static bool MusicPlays()
	{
		// Reads the private musicId field of Sounds by reflection. If that field is renamed,
		// GetField returns null and this throws.
		return ANAMusic.isPlaying((int)typeof(Sounds).GetField("musicId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Sounds.Instance));
	}

	// Each test keeps its cloud saves in a folder of its own.
	static void WithCloudFolder(Action test)
	{
		// A Guid in "N" format gives 32 hex digits, so each test gets a folder name that no other
		// test uses.
		Environment.SetEnvironmentVariable("SAVEDGAMES_PATH", Path.Combine(Path.GetTempPath(), "game-tests-cloud-" + Guid.NewGuid().ToString("N")));
		try { test(); }
		finally { Environment.SetEnvironmentVariable("SAVEDGAMES_PATH", null); }
	}

	[Fact]
	public void SoundAndMusicAreSwitchedOffAndOnAndSaved()
	{
		GameRun.NewPlayer();
		Tap(OpenSettings(), "Sound");
		// The panel is found again after each tap rather than reused.
		Tap(Shown(SettingsPanel.Instance, "Panel container"), "Music");
		Transform panel = Shown(SettingsPanel.Instance, "Panel container");
		Assert.True(panel.Find("Sound/Off").gameObject.activeSelf);
		Assert.True(panel.Find("Music/Off").gameObject.activeSelf);
		Assert.False(MusicPlays());
		Assert.Contains("\"isSoundOn\":false", SaveGame.GetString("settings"));
		// With sound off, playing a sound must add nothing to the native player's list.
		int playing = AndroidNativeAudio.playing.Length;
		Sounds.Instance.PlaySound(SoundName.FansBattleResults);
		Assert.Equal(playing, AndroidNativeAudio.playing.Length);

		Tap(panel, "Sound");
		Tap(Shown(SettingsPanel.Instance, "Panel container"), "Music");
		Assert.True(MusicPlays());
		Sounds.Instance.PlaySound(SoundName.FansBattleResults);
		Assert.Equal("Sounds/FansBattleResults.mp3", AndroidNativeAudio.playing.Last());
	}

	[Fact]
	public void AChosenLanguageIsUsedAndKeptAfterARestart()
	{
		GameRun.NewPlayer();
		Transform languages = OpenSettings().Find("Languages container");
		Transform german = languages.Cast<Transform>().First(t => t.Find("Name").GetComponent<TextMeshProUGUI>().text == "Deutsch");
		// The language row is found by its shown name, not by its position.
		german.GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		Assert.Equal("German", LocalizationManager.CurrentLanguage);
		// An enabled Background image on the Deutsch row marks it as the chosen language.
		Assert.True(Shown(SettingsPanel.Instance, "Panel container").Find("Languages container").Cast<Transform>()
			.Single(t => t.Find("Name").GetComponent<TextMeshProUGUI>().text == "Deutsch").Find("Background").GetComponent<Image>().enabled);

		// The in-memory language is set back first, so German after the restart can only come from
		// the saved setting.
		LocalizationManager.CurrentLanguage = "English";
		GameRun.Restart();
		Assert.Equal("German", LocalizationManager.CurrentLanguage);
		// LocalizationManager is static, so English is restored for the tests that follow.
		LocalizationManager.CurrentLanguage = "English";
	}

	[Fact]
	public void ANewGameFromTheSettingsStartsOver()
	{
		GameRun.NewPlayer();
		Player.SubtractMoney(4000);
		Tap(OpenSettings(), "New game");
		// The settings' New game button only opens the bankruptcy panel. That panel's own New game
		// button confirms.
		Tap(Shown(BankruptcyPanel.Instance, "Panel container"), "New game");
		GameRun.Frames(5);
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		// The money is 10000 even though 4000 was taken before the new game.
		Assert.Equal(10000UL, Player.Instance.money);
	}

	[Fact]
	public void LeavingTheGameAsksFirst()
	{
		GameRun.NewPlayer();
		LeavingGame leaving = UnityEngine.Object.FindObjectOfType<LeavingGame>();
		Input.KeysDown = new[] { KeyCode.Escape };
		GameRun.Frames(2);
		// Escape opens the leaving panel, and No must close it without a quit request.
		Tap(Shown(leaving, "Leaving game panel"), "No");
		Assert.False(PanelManager.Instance.IsPanelVisible(Panel.LeavingGame));
		Assert.False(Engine.QuitRequested);

		leaving.ShowPanel();
		GameRun.Frames(2);
		Tap(Shown(leaving, "Leaving game panel"), "Yes");
		Assert.True(Engine.QuitRequested);
		Assert.False(MusicPlays());
	}

	[Fact]
	public void TheGameIsSavedToTheCloudAndLoadedBackFromTheSettings()
	{
		WithCloudFolder(delegate
		{
			string nick = GameRun.NewPlayer();
			CloudFromSettings("Save");
			Assert.Equal("Stan gry został nadpisany poprawnie", Shown(SettingsPanel.Instance, "Save game cloud information").Find("Information").GetComponent<TextMeshProUGUI>().text);
			// The cloud save is written as savegame.dat inside this test's folder.
			Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("SAVEDGAMES_PATH"), "savegame.dat")));

			// what the cloud save didn't have goes; the settings the code keeps stay
			SaveGame.SaveString("countryCode", "PL", false);
			Settings.Instance.ToggleSound();
			CloudFromSettings("Load");
			Assert.Equal("Game", SceneManager.GetActiveScene().name);
			Assert.Equal(nick, Player.Instance.nick);
			// The null default confirms the key is gone after the load, rather than coming back as
			// an empty value.
			Assert.Null(SaveGame.GetString("countryCode", null));
			Assert.False(Settings.Instance.data.isSoundOn);
		});
	}

	[Fact]
	public void ACloudSaveFoundAtSignInIsOfferedOnTheRegisterScreen()
	{
		WithCloudFolder(delegate
		{
			GameRun.FirstStart();
			// With an empty cloud folder, the first start shows the plain background and not the
			// cloud-loading screen.
			Assert.True(LoginManager.Instance.backgroundColor.activeSelf);
			Assert.False(LoginManager.Instance.loadingFromCloud.activeSelf);

			string nick = GameRun.NewPlayer();
			CloudFromSettings("Save");
			// A second first start now finds the cloud save and switches the register screen to
			// the loading view.
			GameRun.FirstStart();
			Assert.False(LoginManager.Instance.backgroundColor.activeSelf);
			Assert.True(LoginManager.Instance.loadingFromCloud.activeSelf);
			LoginManager.Instance.LoadDataFromCloud();
			GameRun.Frames(10);
			Assert.Equal("Game", SceneManager.GetActiveScene().name);
			Assert.Equal(nick, Player.Instance.nick);
			// The loaded nick also reaches the saved strings, not just the in-memory player.
			Assert.Equal(nick, SaveGame.GetString("nick"));
		});
	}
}
