/*
 * Tests the company features through the game's own panels: founding, name errors, the list and
 * its search, joining with a password or prestige need, members, dissolving and kicking, chat, the
 * company task minigame and upgrades. Other players are made directly over the server's HTTP API
 * with Api and OtherPlayer, while the tested player acts only by invoking panel buttons and input
 * events and then running frames or seconds with GameRun. Results are read from the shown prefab
 * clones found by Shown and Rows, and from GameRun.Server.State, which is read and changed under
 * its lock. Names get random suffixes from Unique so tests sharing the server do not clash.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using GameServer;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CompaniesTests
{
	/// <summary>
	/// Goes from the list's 'Establish a company' button to the registration panel. Founding costs
	/// 20 of the starting 25 crystals, leaving 5, saves the company name and makes the server rank
	/// Prezes; after the congratulations OK, the members tab lists the founder in its first row.
	/// </summary>
	[Fact]
	public void FoundingACompanyTakesTwentyCrystalsAndMakesThePlayerItsPresident()
	{
		string nick = GameRun.NewPlayer();
		string name = Unique("Fab");
		Company.Instance.ShowPanel();
		GameRun.Frames(5);
		Shown(ListOfCompanies.Instance, "List of companies").Find("Establish a company").GetComponent<Button>().onClick.Invoke();
		Transform panel = Shown(CompanyRegistration.Instance, "Company registration");
		panel.Find("InputField").GetComponent<InputField>().text = name;
		panel.Find("Create").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);

		Assert.Equal(5L, Player.Instance.crystals);
		Assert.Equal(name, SaveGame.GetString("company"));
		lock (GameRun.Server.State)
			Assert.Equal("Prezes", GameRun.Server.State.Players[nick].Rank);
		Transform congratulations = Shown(Congratulations.Instance, "Congratulations");
		Assert.Equal("Gratuluje, właśnie założyłeś spółkę!", congratulations.Find("Information").GetComponent<TextMeshProUGUI>().text);
		congratulations.Find("OK button").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		Assert.Equal(nick, Shown(CompanyMembers.Instance, "Company members").Find("Members container/Scroll rect/Mask/Content").GetChild(0).Find("Nick").GetComponent<Text>().text);
	}


	/// <summary>
	/// Three names are refused in turn, each with its own message: one already founded by another
	/// player, one under 3 characters, and one with a character that is neither a letter nor a
	/// digit. The crystals stay at 25, and neither the save nor the server holds a company for the
	/// player.
	/// </summary>
	[Fact]
	public void ATakenNameOrAWrongOneFoundsNothing()
	{
		OtherPlayer(out string token);
		string taken = Unique("Tak");
		Api("POST", "companies", token, new JObject { ["company_name"] = taken });
		string nick = GameRun.NewPlayer();
		CompanyRegistration.Instance.ShowPanel();
		Transform panel = Shown(CompanyRegistration.Instance, "Company registration");
		// The label that shows each refusal is read after every attempt.
		TextMeshProUGUI error = panel.Find("Enter the company name").GetComponent<TextMeshProUGUI>();

		foreach (var (name, message) in new[] { (taken, "Taka nazwa spółki już istnieje."), ("ab", "Nazwa spółki powinna składać się przynajmniej z 3 znaków."),
			("ab$c", "Nazwa spółki może zawierać tylko litery i cyfry.") })
		{
			panel.Find("InputField").GetComponent<InputField>().text = name;
			panel.Find("Create").GetComponent<Button>().onClick.Invoke();
			GameRun.Frames(5);
			Assert.Equal(message, error.text);
		}
		Assert.Equal(25L, Player.Instance.crystals);
		Assert.True(string.IsNullOrEmpty(SaveGame.GetString("company")));
		lock (GameRun.Server.State)
			Assert.Null(GameRun.Server.State.Players[nick].Company);
	}

	/// <summary>
	/// Three companies get 300, 100 and 200 fans, and the list orders them by fans, highest first:
	/// A, C, B. The password company shows its padlock name label instead of the plain one, and C's
	/// row shows 1 of 10 members, its prestige need of 7 and its 200 fans. After D with 250 fans is
	/// added, Refresh places it between A and C.
	/// </summary>
	[Fact]
	public void TheListShowsTheCompaniesAndSearchesByName()
	{
		string prefix = Unique("Ls");
		NewCompany(prefix + "A", fans: 300, password: "tajne");
		NewCompany(prefix + "B", fans: 100);
		NewCompany(prefix + "C", fans: 200, prestige: 7);
		GameRun.NewPlayer();
		Company.Instance.ShowPanel();
		GameRun.Frames(5);
		Transform list = Shown(ListOfCompanies.Instance, "List of companies");
		// Searching just 'Ls' shows the Error element and leaves the same list panel as the last
		// shown one.
		list.Find("Search InputField").GetComponent<InputField>().onEndEdit.Invoke("Ls");
		GameRun.Frames(5);
		Assert.Same(list, Shown(ListOfCompanies.Instance, "List of companies"));
		Assert.True(list.Find("Error").gameObject.activeSelf);

		list.Find("Search InputField").GetComponent<InputField>().onEndEdit.Invoke(prefix);
		GameRun.Frames(5);
		list = Shown(ListOfCompanies.Instance, "List of companies");
		Assert.False(list.Find("Error").gameObject.activeSelf);
		Transform[] rows = Rows(list);
		Assert.Equal(new[] { prefix + "A", prefix + "C", prefix + "B" }, rows.Select(NameOf));
		Assert.False(rows[0].Find("Name").gameObject.activeSelf);
		Assert.True(rows[0].Find("Name with padlock").gameObject.activeSelf);
		Assert.True(rows[1].Find("Name").gameObject.activeSelf);
		Assert.Equal("1/10", rows[1].Find("Members").GetComponent<Text>().text);
		Assert.Equal("Prestiż: 7", rows[1].Find("Requirements").GetComponent<Text>().text);
		Assert.Equal("200", rows[1].Find("Fans").GetComponent<Text>().text);

		NewCompany(prefix + "D", fans: 250);
		list.Find("Refresh").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		Assert.Equal(new[] { prefix + "A", prefix + "D", prefix + "C", prefix + "B" }, Rows(Shown(ListOfCompanies.Instance, "List of companies")).Select(NameOf));
	}

	/// <summary>
	/// Joining a company with no password or prestige need: the confirmation names the company, the
	/// server makes the player a member of rank Zwykla, the save keeps the name, the JoinCompany
	/// achievement counts 1, and the members tab then has two rows, the president and the player.
	/// </summary>
	[Fact]
	public void JoiningAnOpenCompanyMakesThePlayerAMember()
	{
		string name = Unique("Jn");
		NewCompany(name);
		string nick = GameRun.NewPlayer();
		Row(name).Find("Join").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		Transform joining = Shown(JoiningCompany.Instance, "Joining company");
		Assert.Contains(name, joining.Find("Question").GetComponent<Text>().text);
		joining.Find("Join").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(10);

		lock (GameRun.Server.State)
			Assert.Equal((name, "Zwykla"), (GameRun.Server.State.Players[nick].Company, GameRun.Server.State.Players[nick].Rank));
		Assert.Equal(name, SaveGame.GetString("company"));
		Assert.Equal(1L, Achievements.Instance.data.achievements.First(a => a.type == AchievementType.JoinCompany).amount);
		Assert.Equal(2, Rows(Shown(CompanyMembers.Instance, "Company members"), "Members container/Scroll rect/Mask/Content").Length);
	}

	/// <summary>
	/// B needs prestige 5, which a new player lacks, so its Requirements text turns red and no
	/// joining panel opens. A has a password: a wrong one shows its message and leaves the player
	/// out, the right one joins.
	/// </summary>
	[Fact]
	public void APasswordOrTooLowPrestigeKeepsThePlayerOut()
	{
		string prefix = Unique("Pw");
		NewCompany(prefix + "A", password: "tajne");
		NewCompany(prefix + "B", prestige: 5);
		string nick = GameRun.NewPlayer();
		Transform row = Row(prefix + "B");
		row.Find("Join").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		Assert.Equal(Color.red, row.Find("Requirements").GetComponent<Text>().color);
		// Checked over all children of JoiningCompany, since Shown would fail its NotNull
		// assertion when no panel is shown.
		Assert.DoesNotContain(JoiningCompany.Instance.transform.Cast<Transform>(), t => t.name == "Joining company(Clone)" && t.gameObject.activeInHierarchy);

		Row(prefix + "A").Find("Join").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		Shown(JoiningCompany.Instance, "Joining company").Find("Join").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		Transform password = Shown(PasswordPanel.Instance, "Company password");
		password.Find("InputField").GetComponent<InputField>().text = "zle";
		password.Find("Join").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		password = Shown(PasswordPanel.Instance, "Company password");
		Assert.Equal("Podano nieprawidłowe hasło.", password.Find("Enter the company password").GetComponent<TextMeshProUGUI>().text);
		lock (GameRun.Server.State)
			Assert.Null(GameRun.Server.State.Players[nick].Company);

		password.Find("InputField").GetComponent<InputField>().text = "tajne";
		password.Find("Join").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(10);
		lock (GameRun.Server.State)
			Assert.Equal(prefix + "A", GameRun.Server.State.Players[nick].Company);
	}

	/// <summary>
	/// The password changes on the server after the password panel opened and before the player
	/// types; typing the new password joins, so what counts is the password valid at the moment of
	/// joining.
	/// </summary>
	[Fact]
	public void TheServerChecksThePasswordThatIsValidWhenThePlayerJoins()
	{
		string name = Unique("Pc");
		string token = NewCompany(name, password: "stare");
		string nick = GameRun.NewPlayer();
		Row(name).Find("Join").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		Shown(JoiningCompany.Instance, "Joining company").Find("Join").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		// The hash is made with the game's own GenerateSHA512Hash, as NewCompany does for its
		// passwords.
		Api("PUT", "companies/" + name + "/password", token, new JObject { ["password_hash"] = Company.Instance.GenerateSHA512Hash("nowe") });
		Transform password = Shown(PasswordPanel.Instance, "Company password");
		password.Find("InputField").GetComponent<InputField>().text = "nowe";
		password.Find("Join").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(10);
		lock (GameRun.Server.State)
			Assert.Equal(name, GameRun.Server.State.Players[nick].Company);
	}

	/// <summary>
	/// The president, another member who joined over the API, then the player: the rows come in
	/// that order, the first shows Prezes, only the player's row has its Background shown, and the
	/// description set through the API appears in the tab.
	/// </summary>
	[Fact]
	public void TheMembersTabListsMembersByRankWithThePlayersRowMarked()
	{
		string name = Unique("Mb");
		string president = NewCompany(name, out string token);
		Api("PUT", "companies/" + name, token, new JObject { ["description"] = "Opis spółki" });
		string other = OtherPlayer(out string otherToken);
		// An empty password_hash joins a company that has no password; Api fails the test if the
		// server refuses.
		Api("POST", "companies/" + name + "/join", otherToken, new JObject { ["password_hash"] = "" });
		string nick = GameRun.NewPlayer();
		Join(name);

		Transform tab = Shown(CompanyMembers.Instance, "Company members");
		Transform[] rows = Rows(tab, "Members container/Scroll rect/Mask/Content");
		Assert.Equal(new[] { president, other, nick }, rows.Select(r => r.Find("Nick").GetComponent<Text>().text));
		Assert.Equal("Prezes", rows[0].Find("Role").GetComponent<TextMeshProUGUI>().text);
		Assert.Equal(new[] { false, false, true }, rows.Select(r => r.Find("Background").gameObject.activeSelf));
		Assert.Equal("Opis spółki", tab.Find("Description container/Description").GetComponent<Text>().text);
	}

	/// <summary>
	/// First the president dissolves A over the API; on the next start the player sees the
	/// dissolution in the leaving panel and in the mailbox, and the saved company becomes an empty
	/// string. Then a kick from B is noticed on opening the company panel, with no restart.
	/// </summary>
	[Fact]
	public void ACompanyDissolvedByAnotherOrAKickIsNoticed()
	{
		string prefix = Unique("Dk");
		string president = NewCompany(prefix + "A", out string token);
		string nick = GameRun.NewPlayer();
		Join(prefix + "A");
		Api("DELETE", "companies/" + prefix + "A?nick=" + president, token);
		GameRun.Restart();
		GameRun.Frames(10);
		Assert.Equal("Spółka " + prefix + "A została rozwiązana.", Shown(LeavingCompanyPanel.Instance, "Leaving company").Find("Information").GetComponent<TextMeshProUGUI>().text);
		Assert.Equal("", SaveGame.GetString("company"));
		Assert.Equal("Spółka " + prefix + "A została rozwiązana.", Player.Instance.mailboxData.messages[0].message);
		Shown(LeavingCompanyPanel.Instance, "Leaving company").Find("Close").GetComponent<Button>().onClick.Invoke();

		NewCompany(prefix + "B", out token);
		Join(prefix + "B");
		Api("POST", "companies/" + prefix + "B/kick", token, new JObject { ["kick"] = nick });
		Company.Instance.ShowPanel();
		GameRun.Frames(10);
		Assert.Equal("Zostałeś wyrzucony ze spółki.", Shown(LeavingCompanyPanel.Instance, "Leaving company").Find("Information").GetComponent<TextMeshProUGUI>().text);
		Assert.Equal("", SaveGame.GetString("company"));
	}

	/// <summary>
	/// The president's message shows as the only row. The player's message reaches the server as
	/// the last one and adds a second row. A later message from the president is counted as 1
	/// unseen on the menu after 31 seconds, and again after a restart, with the company view not
	/// opened.
	/// </summary>
	[Fact]
	public void TheChatShowsMessagesSendsOneAndCountsNewOnes()
	{
		string name = Unique("Ch");
		string president = NewCompany(name, out string token);
		Api("POST", "companies/" + name + "/messages", token, new JObject { ["message"] = "Witajcie" });
		string nick = GameRun.NewPlayer();
		Join(name);
		CompanyChat.Instance.ShowTab();
		GameRun.Frames(5);
		Transform chat = Shown(CompanyChat.Instance, "Company chat");
		Transform message = Rows(chat, "Messages container/Scroll rect/Mask/Content").Single();
		Assert.Equal((president, "Witajcie"), (message.Find("Nick").GetComponent<Text>().text, message.Find("Message").GetComponent<TextMeshProUGUI>().text));

		chat.Find("Message InputField").GetComponent<TMP_InputField>().text = "Cześć";
		chat.Find("Send").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		lock (GameRun.Server.State)
			Assert.Equal((nick, "Cześć"), (GameRun.Server.State.Companies[name].Messages.Last().Nick, GameRun.Server.State.Companies[name].Messages.Last().Text));
		Assert.Equal(2, Rows(Shown(CompanyChat.Instance, "Company chat"), "Messages container/Scroll rect/Mask/Content").Length);

		Api("POST", "companies/" + name + "/messages", token, new JObject { ["message"] = "Nowa" });
		GameRun.Seconds(31);
		Assert.Equal("1", Company.Instance.numberOfUnseenMessagesTextOrTimeWhenCantJoinCompany.text);

		// after a restart the menu counts them without the company view
		SaveGame.Instance.ForceInstantCommit();
		GameRun.Restart();
		GameRun.Frames(5);
		Assert.Equal("1", Company.Instance.numberOfUnseenMessagesTextOrTimeWhenCantJoinCompany.text);
	}

	/// <summary>
	/// Take part opens the minigame; clicking the one image whose sprite appears only once is the
	/// only answer given, and after 31 seconds the time is up with a score of 3, which the server
	/// stores for the player. The next chance to take part is saved as a time about an hour later.
	/// </summary>
	[Fact]
	public void TakingPartInTheCompanyTaskSendsTheMinigameScore()
	{
		string name = Unique("Tk");
		NewCompany(name, out _);
		string nick = GameRun.NewPlayer();
		Join(name);
		CompanyTasks.Instance.ShowTab();
		GameRun.Frames(5);
		Transform takePart = Shown(CompanyTasks.Instance, "Company tasks").Find("Take part or skip waiting");
		Assert.Equal("Weź udział", takePart.Find("Text").GetComponent<TextMeshProUGUI>().text);
		DateTime start = DateTime.UtcNow;
		takePart.GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		Image[] images = Shown(Minigame.Instance, "Company minigame").Find("Images container").Cast<Transform>().Select(t => t.GetComponent<Image>()).ToArray();
		// Picks the image whose sprite no other image shares; Single fails the test unless there
		// is exactly one such image.
		images.Single(i => images.Count(j => j.sprite == i.sprite) == 1).GetComponent<Button>().onClick.Invoke();
		GameRun.Seconds(31);

		Assert.Equal("Koniec czasu.\nTwój wynik to: 3", Shown(Minigame.Instance, "Company minigame result").Find("Information").GetComponent<TextMeshProUGUI>().text);
		lock (GameRun.Server.State)
			Assert.Equal(3L, GameRun.Server.State.Companies[name].Scores.Single(s => s.Nick == nick).Score);
		DateTime canTakePart = JObject.Parse(SaveGame.GetString("companyTasks")).Value<DateTime>("timeWhenPlayerCanTakePart");
		// The saved time must fall between an hour after the test's start and an hour after now.
		Assert.InRange(canTakePart, start.AddHours(1), DateTime.UtcNow.AddHours(1));
	}

	/// <summary>
	/// A company with 6 points of which 4 are spent, upgrade level 2 and a president's score of 50
	/// from yesterday. After the player's game the tab shows 0 of a 1.4K target, and skipping the
	/// wait costs 5 crystals, taking 25 down to 20, after which Take part shows again. Yesterday's
	/// panel lists only the president with 50.
	/// </summary>
	[Fact]
	public void TheTaskTargetGrowsWithEarnedPointsAndTheWaitAfterPlayingCanBeSkipped()
	{
		// the server's clock stopped at the start: its day, which ends at 23:00 UTC, can't end in the middle
		DateTime now = DateTime.UtcNow;
		lock (GameRun.Server.State)
			GameRun.Server.State.Clock = () => now;
		try
		{
			string name = Unique("Tr");
			string president = NewCompany(name, out _);
			lock (GameRun.Server.State)
			{
				CompanyRecord company = GameRun.Server.State.Companies[name];
				(company.Points, company.SpentPoints) = (6, 4);
				company.Upgrades["Droższa sprzedaż samochodów"] = 2;
				// Dated a day back from the server's stopped clock so it counts as yesterday's
				// score.
				company.Scores.Add(new ScoreRecord(president, 50, GameRun.Server.State.Now.AddDays(-1)));
			}
			GameRun.NewPlayer();
			Join(name);
			Minigame.Instance.StartMinigame();
			GameRun.Seconds(31);
			Shown(Minigame.Instance, "Company minigame result").Find("Close").GetComponent<Button>().onClick.Invoke();
			GameRun.Frames(5);

			Transform tab = Shown(CompanyTasks.Instance, "Company tasks");
			Assert.Equal("0/1.4K", tab.Find("Points/Text").GetComponent<TextMeshProUGUI>().text);
			Assert.StartsWith("Pomiń oczekiwanie 5", tab.Find("Take part or skip waiting/Text").GetComponent<TextMeshProUGUI>().text);
			tab.Find("Take part or skip waiting").GetComponent<Button>().onClick.Invoke();
			GameRun.Frames(5);
			Assert.Equal(20L, Player.Instance.crystals);
			Assert.Equal("Weź udział", Shown(CompanyTasks.Instance, "Company tasks").Find("Take part or skip waiting/Text").GetComponent<TextMeshProUGUI>().text);

			Shown(CompanyTasks.Instance, "Company tasks").Find("Yesterday's task").GetComponent<Button>().onClick.Invoke();
			GameRun.Frames(5);
			Transform result = Rows(Shown(CompanyTasks.Instance, "Yesterday's task panel"), "Scroll rect/Mask/Content").Single();
			Assert.Equal((president, "50"), (result.Find("Nick").GetComponent<Text>().text, result.Find("Points").GetComponent<Text>().text));
		}
		finally
		{
			lock (GameRun.Server.State)
				GameRun.Server.State.Clock = () => DateTime.UtcNow;
		}
	}

	/// <summary>
	/// Founds a company through the panel, gives it 10 points on the server, then buys the higher
	/// car price upgrade: the level reads 2 and 4 points are spent, leaving 6. After the server's
	/// points are set to 0, a second buy leaves the client's count at 6. After Restart the first
	/// car's starting minimum price is 5 percent higher.
	/// </summary>
	[Fact]
	public void BuyingACompanyUpgradeSpendsCompanyPointsAndRaisesCarPrices()
	{
		string nick = GameRun.NewPlayer();
		string name = Unique("Up");
		CompanyRegistration.Instance.ShowPanel();
		Transform panel = Shown(CompanyRegistration.Instance, "Company registration");
		panel.Find("InputField").GetComponent<InputField>().text = name;
		panel.Find("Create").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		lock (GameRun.Server.State)
			GameRun.Server.State.Companies[name].Points = 10;
		Company.Instance.ShowPanel();
		GameRun.Frames(5);
		// Read before the upgrade so the 1.05 factor can be checked after Restart.
		long price = Production.Instance.cars[0].startMinPrice;
		CompanyUpgradesTab.Instance.ShowTab(null);
		GameRun.Frames(5);
		Transform tab = Shown(CompanyUpgradesTab.Instance, "Company upgrades");
		Assert.Equal("Punkty spółki: 10", tab.Find("Points").GetComponent<TextMeshProUGUI>().text);
		tab.Find("Upgrades container/SellingCarsAtHigherPrices/Buy").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);

		lock (GameRun.Server.State)
		{
			Assert.Equal(2, GameRun.Server.State.Companies[name].Upgrades["Droższa sprzedaż samochodów"]);
			Assert.Equal(6, GameRun.Server.State.Companies[name].Points);
		}
		Assert.Equal("Punkty spółki: 6", tab.Find("Points").GetComponent<TextMeshProUGUI>().text);

		// another member spent the points meanwhile: the refused buy gives the points back
		lock (GameRun.Server.State)
			GameRun.Server.State.Companies[name].Points = 0;
		tab.Find("Upgrades container/SellingCarsAtHigherPrices/Buy").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		Assert.Equal(6, Company.Instance.companyDetails.points);
		GameRun.Restart();
		// The cast to long drops the fraction: a price of 1001 gives 1051.05, so 1051 is expected.
		Assert.Equal((long)(price * 1.05), Production.Instance.cars[0].startMinPrice);
	}

	// --- helpers ---

	// Joins the company as the player does: its row in the list, then the joining panel
	static void Join(string name)
	{
		// Row opens the company panel and searches for the name first, so this works from any
		// panel; ten frames after the final Join give the join request time to finish.
		Row(name).Find("Join").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(5);
		Shown(JoiningCompany.Instance, "Joining company").Find("Join").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(10);
	}

	// A company founded by another player: the president's nick and auth token
	static string NewCompany(string name, out string token)
	{
		// Returns the president's nick and gives the token through out, unlike the other overload,
		// which returns the token.
		string nick = OtherPlayer(out token);
		Api("POST", "companies", token, new JObject { ["company_name"] = name });
		return nick;
	}

	// A company founded by another player, who is its only member
	static string NewCompany(string name, int fans = 0, int prestige = 0, string password = null)
	{
		// Fans are set on the president before founding; prestige and a password are set only when
		// asked for, the password as the hash made by GenerateSHA512Hash. Returns the president's
		// token.
		OtherPlayer(out string token, fans: fans);
		Api("POST", "companies", token, new JObject { ["company_name"] = name });
		if (prestige > 0) Api("PUT", "companies/" + name, token, new JObject { ["prestige"] = prestige });
		if (password != null) Api("PUT", "companies/" + name + "/password", token, new JObject { ["password_hash"] = Company.Instance.GenerateSHA512Hash(password) });
		return token;
	}

	// The row of a company in the list, found through the list's search
	static Transform Row(string name)
	{
		// Opens the company panel and searches for the exact name; Single fails the test unless
		// exactly one shown row has that name.
		Company.Instance.ShowPanel();
		GameRun.Frames(5);
		Shown(ListOfCompanies.Instance, "List of companies").Find("Search InputField").GetComponent<InputField>().onEndEdit.Invoke(name);
		GameRun.Frames(5);
		return Rows(Shown(ListOfCompanies.Instance, "List of companies")).Single(r => NameOf(r) == name);
	}

	/// <summary>
	/// Only active children whose names end in '(Clone)' count as rows, which leaves out children
	/// that are not clones and inactive ones.
	/// </summary>
	static Transform[] Rows(Transform panel, string content = "Scroll rect/Mask/Content") =>
		panel.Find(content).Cast<Transform>().Where(t => t.name.EndsWith("(Clone)") && t.gameObject.activeInHierarchy).ToArray();

	/// <summary>
	/// A row shows one of two name labels, the padlock one for companies with a password, and the
	/// text comes from whichever is active.
	/// </summary>
	static string NameOf(Transform row) =>
		row.Find(row.Find("Name").gameObject.activeSelf ? "Name" : "Name with padlock").GetComponent<Text>().text;

	/// <summary>
	/// The prefix plus the first 8 hex digits of a new GUID: 'Fab' gives an 11-character name of
	/// letters and digits, long enough for the 3-character minimum.
	/// </summary>
	static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

	// The last shown panel of that prefab under its owner
	static Transform Shown(Component owner, string prefab)
	{
		// Keeps the last matching active child, so the newest panel of that prefab wins when
		// several are there; fails the test through NotNull if none is shown.
		Transform found = null;
		foreach (Transform child in owner.transform)
			if (child.name == prefab + "(Clone)" && child.gameObject.activeInHierarchy) found = child;
		Assert.NotNull(found);
		return found;
	}

	/// <summary>
	/// One HttpClient serves every Api call of this class.
	/// </summary>
	static readonly HttpClient http = new HttpClient();

	// Another player's game calling the server stand-in
	static JToken Api(string method, string path, string token, JObject body = null)
	{
		// Paths are relative to /v1/ on the server's base URL; a token, when given, goes in a
		// Bearer Authorization header.
		var request = new HttpRequestMessage(new HttpMethod(method), GameRun.Server.BaseUrl + "/v1/" + path);
		if (token != null) request.Headers.Add("Authorization", "Bearer " + token);
		if (body != null) request.Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
		// Send blocks until the answer comes; a non-success status fails the test with the path
		// and body in the message, and an empty body gives null rather than being parsed.
		HttpResponseMessage response = http.Send(request);
		string text = response.Content.ReadAsStringAsync().Result;
		Assert.True(response.IsSuccessStatusCode, path + ": " + text);
		return text == "" ? null : JToken.Parse(text);
	}

	/// <summary>
	/// Registers a fresh nick over the API, takes auth_token from the answer and sets the player's
	/// prestige and fans, which default to 0.
	/// </summary>
	static string OtherPlayer(out string token, int prestige = 0, int fans = 0)
	{
		string nick = Unique("o");
		token = (string)Api("POST", "register", null, new JObject { ["nick"] = nick })["auth_token"];
		Api("PUT", "players/" + nick, token, new JObject { ["prestige"] = prestige, ["fans"] = fans });
		return nick;
	}
}
