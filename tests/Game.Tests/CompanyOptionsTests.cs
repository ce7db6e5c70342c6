/*
 * Drives the company options through the game's own panels and checks each outcome twice: in the
 * state of GameRun.Server, read under a lock on its State, and in the game's visible panels and
 * save. Each test starts a fresh player with GameRun.NewPlayer and builds the company situation
 * with helpers. Found uses the registration panel, Join goes through Company.Instance, and
 * OthersCompany and Outsider make direct HTTP calls with other players' tokens. Buttons are tapped
 * by invoking onClick, and GameRun.Frames lets the game's requests and callbacks finish before
 * anything is asserted. ServerClockBack shifts the server clock so a president looks absent or a
 * vote looks old, and its Restore sets the clock back on dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Company options (issue 11): the options tab by rank, description, requirements and password, ranks, kick, leave,
// dissolve and the vote for a new president, each from the player's tap through ApiManager to the server stand-in.
public class CompanyOptionsTests
{
	[Fact]
	public void OptionsTabFollowsThePlayersRank()
	{
		GameRun.NewPlayer();
		Found();
		// A founder is president, so all six buttons, in the fixed order of ButtonsOf, can be
		// pressed.
		Assert.Equal(new[] { true, true, true, true, true, true }, OptionButtons());

		GameRun.NewPlayer();
		Join(OthersCompany());
		// As an ordinary member of someone else's company, only the third button, leaving the
		// company, can be pressed.
		Assert.Equal(new[] { false, false, true, false, false, false }, OptionButtons());
	}

	[Fact]
	public void PresidentSetsTheDescriptionAndMembersReadIt()
	{
		GameRun.NewPlayer();
		string company = Found();
		var member = Outsider(company);

		CompanyDescription.Instance.ShowPanel();
		GameRun.Frames(5);
		GameObject panel = Shown(Panel.CompanyDescription);
		// The text goes straight into the InputField, with no end-edit event invoked, unlike the
		// password helpers below.
		panel.transform.Find("Description").GetComponent<InputField>().text = "Budujemy auta";
		Click(panel, "Save");
		GameRun.Frames(5);

		// The description is read back with the other member's token, which shows it is stored on
		// the server and readable by a member, not only held in the game.
		Assert.Equal("Budujemy auta", (string)Http("GET", "companies/" + company, null, member.Token)["description"]);
		// Reopening the company view rebuilds the members panel, whose description text must show
		// the same value.
		Menu.Instance.CompanyButton();
		GameRun.Frames(10);
		Assert.Equal("Budujemy auta", Shown(Panel.CompanyMembers).transform.Find("Description container/Description").GetComponent<Text>().text);
	}

	[Fact]
	public void RequirementsSetThePrestigeAndAddThenRemoveThePassword()
	{
		GameRun.NewPlayer();
		string company = Found();

		GameObject panel = ShowRequirements();
		// The prestige field takes the text "3", which must arrive on the server as the company's
		// required prestige 3.
		panel.transform.Find("Prestige InputField").GetComponent<TMP_InputField>().text = "3";
		EnterPassword(panel, "tajne", "tajne");
		Click(panel, "Save");
		GameRun.Frames(5);
		// Tests read the server state under the same lock that the helpers and the clock swap use
		// to write it.
		lock (GameRun.Server.State)
		{
			Assert.Equal(3, GameRun.Server.State.Companies[company].Prestige);
			// The stored hash is compared with the game's own GenerateSHA512Hash of the typed
			// password, so the password must reach the server hashed, not as typed.
			Assert.Equal(Company.Instance.GenerateSHA512Hash("tajne"), GameRun.Server.State.Companies[company].PasswordHash);
		}

		panel = ShowRequirements();
		// An empty prestige field and an unticked password toggle clear both requirements:
		// prestige goes back to 0 and the hash to an empty string.
		panel.transform.Find("Prestige InputField").GetComponent<TMP_InputField>().text = "";
		panel.transform.Find("Password container/Password Toggle").GetComponent<Toggle>().isOn = false;
		Click(panel, "Save");
		GameRun.Frames(5);
		lock (GameRun.Server.State)
			Assert.Equal((0, ""), (GameRun.Server.State.Companies[company].Prestige, GameRun.Server.State.Companies[company].PasswordHash));
	}

	[Fact]
	public void RequirementsRefuseAPasswordThatDiffersFromItsConfirmation()
	{
		GameRun.NewPlayer();
		Found();
		GameObject panel = ShowRequirements();
		EnterPassword(panel, "tajne", "inne");
		// A confirmation that differs shows Error and hides Save altogether, so no save can be
		// tapped.
		Assert.True(panel.transform.Find("Error").gameObject.activeSelf);
		Assert.False(panel.transform.Find("Save").gameObject.activeSelf);
	}

	// a new player founds a company, gives it a password and opens the password change
	static string PasswordChangeOfACompanyWithPassword(string password, out GameObject panel)
	{
		GameRun.NewPlayer();
		string company = Found();
		// The first opening of the requirements panel sets the password; saving it and waiting
		// lets the server store the hash before the panel is opened again.
		panel = ShowRequirements();
		EnterPassword(panel, password, password);
		Click(panel, "Save");
		GameRun.Frames(5);
		panel = ShowRequirements();
		// Change password is tapped on the freshly shown panel, not on the one used for the save.
		Click(panel, "Password container/Change password");
		GameRun.Frames(2);
		// The out parameter is repointed to the password change panel, which is the one the
		// calling tests fill in.
		panel = Shown(Panel.CompanyPasswordChange);
		return company;
	}

	[Fact]
	public void PasswordIsChangedWithTheOldOneAndARepeatedNewOne()
	{
		string company = PasswordChangeOfACompanyWithPassword("stare", out GameObject panel);
		ChangePassword(panel, "stare", "nowe", "nowe");
		// With the right old password and a new one typed twice alike, Save becomes interactable
		// before it is tapped.
		Assert.True(panel.transform.Find("Save").GetComponent<Button>().interactable);
		Click(panel, "Save");
		GameRun.Frames(5);
		lock (GameRun.Server.State)
			Assert.Equal(Company.Instance.GenerateSHA512Hash("nowe"), GameRun.Server.State.Companies[company].PasswordHash);
	}

	[Fact]
	public void PasswordChangeIsRefusedForAWrongOldPasswordOrAMismatch()
	{
		PasswordChangeOfACompanyWithPassword("stare", out GameObject panel);

		// The first case gives an old password that differs from the stored one; the second gives
		// the right old one with a mismatched repeat. Both disable Save and show Error.
		ChangePassword(panel, "zle", "nowe", "nowe");
		Assert.False(panel.transform.Find("Save").GetComponent<Button>().interactable);
		Assert.True(panel.transform.Find("Error").gameObject.activeSelf);
		ChangePassword(panel, "stare", "nowe", "inne");
		Assert.False(panel.transform.Find("Save").GetComponent<Button>().interactable);
		Assert.True(panel.transform.Find("Error").gameObject.activeSelf);
	}

	[Fact]
	public void PresidentMakesAMemberHisRightHand()
	{
		GameRun.NewPlayer();
		string company = Found();
		var member = Outsider(company);
		Menu.Instance.CompanyButton();
		GameRun.Frames(10);

		GameObject panel = ShowRanks();
		// Choose asserts the nick is among the options, so a member missing from the dropdown
		// fails here rather than later.
		Choose(panel, "Select player and rank/Player", member.Nick);
		// The rank is picked by its label; the server must record it under the name
		// "ZastepcaPrezesa".
		Choose(panel, "Select player and rank/Rank", "PRAWA RĘKA");
		Click(panel, "Select player and rank/Save");
		GameRun.Frames(5);
		lock (GameRun.Server.State)
			Assert.Equal("ZastepcaPrezesa", GameRun.Server.State.Players[member.Nick].Rank);
		// The game's cached members list must carry the new rank too, not only the server.
		Assert.Equal("ZastepcaPrezesa", CompanyMembers.Instance.companyMembers.company_members.First(m => m.nick == member.Nick).rank);
	}

	[Fact]
	public void PresidencyIsHandedOverOnlyAfterConfirming()
	{
		string nick = GameRun.NewPlayer();
		string company = Found();
		var member = Outsider(company);
		Menu.Instance.CompanyButton();
		GameRun.Frames(10);
		// The options tab is opened before the ranks panel, so the final assert can read it after
		// the handover without opening it again.
		CompanyOptions.Instance.ShowTab();
		GameRun.Frames(2);

		GameObject panel = ShowRanks();
		Choose(panel, "Select player and rank/Player", member.Nick);
		Choose(panel, "Select player and rank/Rank", "PREZES");
		Click(panel, "Select player and rank/Save");
		GameRun.Frames(5);
		// Choosing the president rank asks a question first instead of sending the change.
		Assert.True(panel.transform.Find("Select new president question").gameObject.activeSelf);
		// Answering No returns to the player and rank selection, and the server still has this
		// player as president.
		Click(panel, "Select new president question/No");
		GameRun.Frames(5);
		Assert.True(panel.transform.Find("Select player and rank").gameObject.activeSelf);
		lock (GameRun.Server.State)
			Assert.Equal("Prezes", GameRun.Server.State.Players[nick].Rank);

		// The dropdown choices are still set, so Save is tapped again without choosing, and Yes
		// sends the handover.
		Click(panel, "Select player and rank/Save");
		Click(panel, "Select new president question/Yes");
		GameRun.Frames(5);
		lock (GameRun.Server.State)
		{
			Assert.Equal("Prezes", GameRun.Server.State.Players[member.Nick].Rank);
			// After the handover the former president holds the "ZastepcaPrezesa" rank, not an
			// ordinary one.
			Assert.Equal("ZastepcaPrezesa", GameRun.Server.State.Players[nick].Rank);
		}
		// the options tab is shown again for the right hand: description and kick only
		Assert.Equal(new[] { false, true, true, false, false, true }, ButtonsOf(Shown(Panel.CompanyOptions)));
	}

	[Fact]
	public void KickedMemberIsRemovedOnTheServerAndFromTheList()
	{
		GameRun.NewPlayer();
		string company = Found();
		var member = Outsider(company);
		Menu.Instance.CompanyButton();
		GameRun.Frames(10);

		KickPlayerOutOfCompany.Instance.ShowPanel();
		GameRun.Frames(2);
		GameObject panel = Shown(Panel.KickPlayerOutOfCompany);
		Choose(panel, "Player", member.Nick);
		Click(panel, "Kick");
		GameRun.Frames(5);
		// Kicking clears the member's company on the server, and the nick disappears from the
		// game's members list.
		lock (GameRun.Server.State)
			Assert.Null(GameRun.Server.State.Players[member.Nick].Company);
		Assert.DoesNotContain(CompanyMembers.Instance.companyMembers.company_members, m => m.nick == member.Nick);
	}

	[Fact]
	public void RightHandMayKickOnlyOrdinaryMembers()
	{
		GameRun.NewPlayer();
		// The current player joins another's company that already has an ordinary member, and the
		// president promotes the player through the API with his own token.
		string company = OthersCompany(out var president);
		var ordinary = Outsider(company);
		Join(company);
		Http("PUT", "players/" + Player.Instance.nick, new JObject { ["rank"] = "ZastepcaPrezesa" }, president.Token);
		Menu.Instance.CompanyButton();
		GameRun.Frames(10);

		KickPlayerOutOfCompany.Instance.ShowPanel();
		GameRun.Frames(2);
		// Only the dropdown's choices are checked: the ordinary member is offered and the
		// president is not.
		var options = Shown(Panel.KickPlayerOutOfCompany).transform.Find("Player").GetComponent<Dropdown>().options.Select(o => o.text).ToList();
		Assert.Contains(ordinary.Nick, options);
		Assert.DoesNotContain(president.Nick, options);
	}

	[Fact]
	public void MemberLeavesAndMayJoinAnotherCompanyOnlyAfterAnHour()
	{
		string nick = GameRun.NewPlayer();
		string company = OthersCompany();
		Join(company);

		LeaveCompany.Instance.ShowPanel();
		GameRun.Frames(2);
		Click(Shown(Panel.LeaveCompany), "Leave");
		GameRun.Frames(5);

		lock (GameRun.Server.State)
			Assert.Null(GameRun.Server.State.Players[nick].Company);
		// After leaving, the saved company is an empty string while the saved members list is
		// removed entirely, so GetString returns null.
		Assert.Equal("", SaveGame.GetString("company"));
		Assert.Null(SaveGame.GetString("companyMembers"));
		// The leave record holds when the player may join again; the 59 to 61 minute window leaves
		// room for the time the test itself takes.
		var canJoinAt = JsonConvert.DeserializeObject<LeaveCompanyData>(SaveGame.GetString("leaveCompany")).timeWhenPlayerCanJoinCompany;
		Assert.InRange(canJoinAt, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));

		// After a restart the block is loaded from the save: CanJoinCompany is false and the
		// company button in the left menu can't be pressed.
		GameRun.Restart();
		Assert.False(LeaveCompany.Instance.CanJoinCompany());
		Assert.False(Menu.Instance.leftMenuButtons.First(b => b.name == "Company button").interactable);
	}

	[Fact]
	public void PresidentWithMembersCantLeave()
	{
		string nick = GameRun.NewPlayer();
		string company = Found();
		Outsider(company);

		LeaveCompany.Instance.ShowPanel();
		GameRun.Frames(2);
		// With a member still in the company, ShowPanel opens the cant-leave panel instead of the
		// leave panel, and the player stays in the company on the server.
		Assert.Null(Shown(Panel.LeaveCompany));
		Click(Shown(Panel.CantLeaveCompany), "Close");
		GameRun.Frames(2);
		Assert.Null(Shown(Panel.CantLeaveCompany));
		lock (GameRun.Server.State)
			Assert.Equal(company, GameRun.Server.State.Players[nick].Company);
	}

	[Fact]
	public void PresidentDissolvesTheCompanyAfterSigning()
	{
		string nick = GameRun.NewPlayer();
		string company = Found();
		var member = Outsider(company);

		DissolveCompany.Instance.ShowPanel();
		GameRun.Frames(2);
		Click(Shown(Panel.DissolveCompanyQuestion), "Dissolve");
		GameRun.Frames(2);
		GameObject panel = Shown(Panel.DissolveCompanyConfirmation);
		// The confirmation text must begin with the player's nick and the company name in this
		// fixed sentence before Sign is tapped.
		Assert.StartsWith("Ja, " + nick + " rozwiązuję spółkę " + company, panel.transform.Find("Information").GetComponent<TextMeshProUGUI>().text);
		Click(panel, "Sign");
		GameRun.Frames(5);

		lock (GameRun.Server.State)
		{
			// Dissolving removes the company record, leaves the member without a company and
			// empties the player's saved company.
			Assert.False(GameRun.Server.State.Companies.ContainsKey(company));
			Assert.Null(GameRun.Server.State.Players[member.Nick].Company);
		}
		Assert.Equal("", SaveGame.GetString("company"));
	}

	// the player joins a company whose president has been away a week, with another member to vote for
	static string JoinCompanyOfAnAbsentPresident(out (string Nick, string Token) president, out (string Nick, string Token) candidate, out string nick)
	{
		string company;
		// With the clock eight days back, the president's registration and founding and the
		// candidate's joining are dated eight days ago, more than a week once the clock returns.
		using (ServerClockBack(8))
		{
			company = OthersCompany(out president);
			candidate = Outsider(company);
		}
		// The joining player is created after the clock is restored, so only the president and the
		// candidate look absent.
		nick = GameRun.NewPlayer();
		// Joining opens the company, and the voting panel is found right after it in the calling
		// test.
		Join(company);
		return company;
	}

	[Fact]
	public void MembersVoteForANewPresidentAfterHeWasAwayAWeek()
	{
		string company = JoinCompanyOfAnAbsentPresident(out var president, out var candidate, out string nick);

		GameObject panel = Shown(Panel.Voting);
		// The voting panel's information names the absent president.
		Assert.Contains(president.Nick, panel.transform.Find("Information").GetComponent<TextMeshProUGUI>().text);
		Choose(panel, "Player", candidate.Nick);
		Click(panel, "Vote");
		GameRun.Frames(5);
		lock (GameRun.Server.State)
			Assert.Equal(candidate.Nick, GameRun.Server.State.Companies[company].Votes[nick]);
		Assert.NotNull(SaveGame.GetString("takingOverCompany"));

		// the voting panel is offered once a day
		Menu.Instance.CompanyButton();
		// Opening the company again the same day shows no voting panel.
		GameRun.Frames(15);
		Assert.Null(Shown(Panel.Voting));
	}

	[Fact]
	public void VotingResultsAreShownOnceAndOldVotesAreCleared()
	{
		string company = JoinCompanyOfAnAbsentPresident(out _, out var candidate, out _);
		GameObject panel = Shown(Panel.Voting);
		Choose(panel, "Player", candidate.Nick);
		// The vote is cast with the clock two days back, so it is already two days old when the
		// company is opened next.
		using (ServerClockBack(2))
		{
			Click(panel, "Vote");
			GameRun.Frames(5);
		}

		Menu.Instance.CompanyButton();
		GameRun.Frames(15);
		lock (GameRun.Server.State)
		{
			// Opening the company with the old vote counts it: the votes are emptied, the
			// candidate becomes president, and the results panel puts the candidate in first
			// place.
			Assert.Empty(GameRun.Server.State.Companies[company].Votes);
			Assert.Equal("Prezes", GameRun.Server.State.Players[candidate.Nick].Rank);
		}
		panel = Shown(Panel.Results);
		Assert.Equal(candidate.Nick, panel.transform.Find("1 place/Nick").GetComponent<TextMeshProUGUI>().text);
		PanelManager.Instance.TryToClosePanel(Panel.Results);

		// This request with the new president's token marks him active; after it the company opens
		// without the results panel.
		Http("GET", "companies/" + company + "/password", null, candidate.Token); // the new president is active
		Menu.Instance.CompanyButton();
		GameRun.Frames(15);
		Assert.Null(Shown(Panel.Results));
	}

	// ---- helpers ----

	static bool[] OptionButtons()
	{
		// Each call reopens the options tab and waits two frames so the buttons reflect the
		// current rank.
		CompanyOptions.Instance.ShowTab();
		GameRun.Frames(2);
		return ButtonsOf(Shown(Panel.CompanyOptions));
	}

	/// <summary>
	/// The order of these names fixes the order of every boolean array the tests compare: index 2
	/// is leaving, index 5 is kicking.
	/// </summary>
	static bool[] ButtonsOf(GameObject panel) =>
		new[] { "Dissolve the company", "Set a description", "Leave the company", "Set player's rank", "Set requirements", "Kick a player" }
			.Select(b => panel.transform.Find("Buttons container/" + b).GetComponent<Button>().interactable).ToArray();

	static GameObject ShowRequirements()
	{
		Menu.Instance.CompanyButton();
		GameRun.Frames(10);
		CompanyRequirements.Instance.ShowPanel();
		GameRun.Frames(5);
		return Shown(Panel.CompanyRequirements);
	}

	static GameObject ShowRanks()
	{
		PlayersRank.Instance.ShowPanel();
		GameRun.Frames(2);
		return Shown(Panel.PlayersRank);
	}

	static void EnterPassword(GameObject panel, string password, string confirmation)
	{
		// Setting text alone raises no end-edit event, so each field's onEndEdit is invoked by
		// hand with the same value, the password first and then its confirmation.
		Transform container = panel.transform.Find("Password container/Add password container");
		TMP_InputField first = container.Find("Password InputField").GetComponent<TMP_InputField>();
		TMP_InputField second = container.Find("Confirm password InputField").GetComponent<TMP_InputField>();
		first.text = password;
		first.onEndEdit.Invoke(password);
		second.text = confirmation;
		second.onEndEdit.Invoke(confirmation);
	}

	static void ChangePassword(GameObject panel, string old, string password, string repeated)
	{
		string[] fields = { "Old password InputField", "New password InputField", "Confirm new password InputField" };
		string[] values = { old, password, repeated };
		// The old, new and repeated passwords are written in that order, each followed by its
		// end-edit event as in EnterPassword.
		for (int i = 0; i < 3; i++)
		{
			TMP_InputField field = panel.transform.Find("Password container/" + fields[i]).GetComponent<TMP_InputField>();
			field.text = values[i];
			field.onEndEdit.Invoke(values[i]);
		}
	}

	static void Choose(GameObject panel, string path, string option)
	{
		Dropdown dropdown = panel.transform.Find(path).GetComponent<Dropdown>();
		// The option is found by its visible text; setting Dropdown.value selects it and raises
		// the dropdown's value-changed event.
		int index = dropdown.options.FindIndex(o => o.text == option);
		Assert.True(index >= 0, option + " is not in " + path);
		dropdown.value = index;
	}

	/// <summary>
	/// onClick is invoked directly and runs even on a button that isn't interactable, so tests that
	/// care check interactable on their own.
	/// </summary>
	static void Click(GameObject panel, string path) => panel.transform.Find(path).GetComponent<Button>().onClick.Invoke();

	static GameObject Shown(Panel type)
	{
		// visiblePanels is private in PanelManager, so it is read by reflection. The last matching
		// entry wins, entries with no background behind the panel are skipped, and null means the
		// panel is not shown, which several tests assert.
		var panels = (List<PanelContainer>)typeof(PanelManager).GetField("visiblePanels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PanelManager.Instance);
		return panels.LastOrDefault(p => p.type == type && p.panelGameObjectsContainer.backgroundBehindPanel != null)?.panelGameObjectsContainer.panel;
	}

	// The player founds a company through the game's own registration panel and opens it.
	static string Found()
	{
		// The name is "c" plus the first 8 hex digits of a new GUID, for example "c3f9a1b2e", so
		// companies made by different tests on the same server don't collide.
		string name = "c" + Guid.NewGuid().ToString("N").Substring(0, 8);
		CompanyRegistration.Instance.ShowPanel();
		GameObject panel = Shown(Panel.CompanyRegistration);
		panel.transform.Find("InputField").GetComponent<InputField>().text = name;
		Click(panel, "Create");
		GameRun.Frames(10);
		// After creating the company, the company view is opened so later helpers and tests find
		// its panels ready.
		Menu.Instance.CompanyButton();
		GameRun.Frames(10);
		return name;
	}

	// The player joins another's company through the game's own joining path (it opens the company).
	static void Join(string company)
	{
		// The player joins with an empty password hash; the 15 frames let the game open the
		// company.
		Company.Instance.OnJoinedCompany(company, "", false);
		GameRun.Frames(15);
	}

	static string OthersCompany() => OthersCompany(out _);

	static string OthersCompany(out (string Nick, string Token) president)
	{
		// The president is a separate registered player and the company is created with his token,
		// so the game's own player is not in it.
		president = Registered();
		string name = "c" + Guid.NewGuid().ToString("N").Substring(0, 8);
		Http("POST", "companies", new JObject { ["company_name"] = name }, president.Token);
		return name;
	}

	static (string Nick, string Token) Outsider(string company)
	{
		var member = Registered();
		// The join sends an empty password hash, and each call here comes before any password is
		// set on the company.
		Http("POST", "companies/" + company + "/join", new JObject { ["password_hash"] = "" }, member.Token);
		return member;
	}

	static (string Nick, string Token) Registered()
	{
		// The nick is "o" plus 10 hex digits; the server's auth_token is returned with it as the
		// bearer token for later requests.
		string nick = "o" + Guid.NewGuid().ToString("N").Substring(0, 10);
		return (nick, (string)Http("POST", "register", new JObject { ["nick"] = nick, ["migration"] = 0 }, null)["auth_token"]);
	}

	/// <summary>
	/// One HttpClient is shared by every request the helpers send.
	/// </summary>
	static readonly HttpClient client = new HttpClient();

	static JObject Http(string method, string path, JObject body, string token)
	{
		// Each path is put under BaseUrl plus "/v1/", so "companies/c3f9a1b2e/join" becomes that
		// base followed by /v1/companies/c3f9a1b2e/join.
		var request = new HttpRequestMessage(new HttpMethod(method), GameRun.Server.BaseUrl + "/v1/" + path);
		if (body != null) request.Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
		if (token != null) request.Headers.Add("Authorization", "Bearer " + token);
		// Send and Result block the test thread until the server answers; a failing status fails
		// the test with method, path and body, and an empty body yields an empty JObject.
		var response = client.Send(request);
		string text = response.Content.ReadAsStringAsync().Result;
		Assert.True(response.IsSuccessStatusCode, method + " " + path + ": " + text);
		return string.IsNullOrEmpty(text) ? new JObject() : JObject.Parse(text);
	}

	// Runs the server stand-in's clock the given days behind until disposed.
	static IDisposable ServerClockBack(int days)
	{
		// Each call replaces the clock delegate instead of adding to it, and Restore always sets
		// it to the present time rather than to any earlier clock.
		lock (GameRun.Server.State)
			GameRun.Server.State.Clock = () => DateTime.UtcNow.AddDays(-days);
		return new Restore();
	}

	sealed class Restore : IDisposable
	{
		public void Dispose()
		{
			lock (GameRun.Server.State)
				GameRun.Server.State.Clock = () => DateTime.UtcNow;
		}
	}
}
