/*
 * Lets the local player pick another company member and a new rank for them, then sends the change
 * to the server. ShowPanel opens the panel through PanelManager and, in its setup callback, fills
 * a player dropdown and a rank dropdown and wires the buttons. The two selection handlers set
 * flags so Save becomes interactable only after both a player and a rank are chosen, and store the
 * nick and rank in fields that SaveRank reads later. Choosing the top rank sends Save through a
 * confirmation view first; other ranks are saved at once.
 */
using I2.Loc;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PlayersRank : Singleton<PlayersRank>
{
	private GameObject playerAndRankPanel;

	private GameObject question;

	private TextMeshProUGUI currentRank;

	private Button saveButton;

	private TextMeshProUGUI information;

	private bool playerWasSelected;

	private bool rankWasSelected;

	private string playerNick;

	private MemberRank memberRank;

	public void ShowPanel()
	{
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, string.Empty, Background.MediumOrange, Panel.PlayersRank, false, null, delegate(GameObject panel)
		{
			Transform transform = panel.transform;
			// Flags are reset each time the panel is built, so choices from an earlier opening
			// cannot enable Save.
			playerWasSelected = false;
			rankWasSelected = false;
			playerAndRankPanel = transform.Find("Select player and rank").gameObject;
			question = transform.Find("Select new president question").gameObject;
			Dropdown player = playerAndRankPanel.transform.Find("Player").GetComponent<Dropdown>();
			Member[] company_members = Singleton<CompanyMembers>.Instance.companyMembers.company_members;
			// The local player is skipped, so they cannot change their own rank here; each
			// option's text is a nick, which OnPlayerWasSelected uses to look up the member.
			foreach (Member member in company_members)
			{
				if (member.nick != Singleton<Player>.Instance.nick)
				{
					player.options.Add(new Dropdown.OptionData(member.nick));
				}
			}
			player.onValueChanged.AddListener(delegate
			{
				OnPlayerWasSelected(player.options[player.value].text);
			});
			currentRank = playerAndRankPanel.transform.Find("Current rank").GetComponent<TextMeshProUGUI>();
			currentRank.text = string.Empty;
			Dropdown rank = playerAndRankPanel.transform.Find("Rank").GetComponent<Dropdown>();
			// OnRankWasSelected matches the selected text against these same translated,
			// uppercased keys, so changing a key here without changing it there sends that choice
			// to the lowest rank.
			rank.options.Add(new Dropdown.OptionData(LocalizationManager.GetTextTranslation("Prezes").ToUpper()));
			rank.options.Add(new Dropdown.OptionData(LocalizationManager.GetTextTranslation("Prawa ręka").ToUpper()));
			rank.options.Add(new Dropdown.OptionData(LocalizationManager.GetTextTranslation("Gracz").ToUpper()));
			rank.onValueChanged.AddListener(delegate
			{
				OnRankWasSelected(rank.options[rank.value].text);
			});
			information = playerAndRankPanel.transform.Find("Available options").GetComponent<TextMeshProUGUI>();
			saveButton = playerAndRankPanel.transform.Find("Save").GetComponent<Button>();
			saveButton.onClick.AddListener(TryToSaveRank);
			playerAndRankPanel.transform.Find("Cancel").GetComponent<Button>().onClick.AddListener(delegate
			{
				Singleton<PanelManager>.Instance.TryToClosePanel(Panel.PlayersRank);
			});
			// Yes saves directly, while No only swaps the views back and keeps the current
			// selection.
			question.transform.Find("Yes").GetComponent<Button>().onClick.AddListener(SaveRank);
			question.transform.Find("No").GetComponent<Button>().onClick.AddListener(delegate
			{
				playerAndRankPanel.SetActive(true);
				question.SetActive(false);
			});
		});
	}

	private void OnPlayerWasSelected(string optionText)
	{
		playerWasSelected = true;
		// Save is enabled when the second of the two selections arrives, in either order.
		if (rankWasSelected)
		{
			saveButton.interactable = true;
		}
		playerNick = optionText;
		// First throws if no member has this nick; the options were built from the same member
		// array, so a match exists unless that array changed after the panel opened.
		currentRank.text = LocalizationManager.GetTextTranslation("Aktualna ranga:") + " " + LocalizationManager.GetTextTranslation(Enumerable.First(Singleton<CompanyMembers>.Instance.companyMembers.company_members, (Member f) => f.nick == optionText).GetRank());
	}

	private void OnRankWasSelected(string optionText)
	{
		rankWasSelected = true;
		if (playerWasSelected)
		{
			saveButton.interactable = true;
		}
		// This opens rich-text size, bold and left-align tags; the align tag is closed after the
		// branch below appends its text.
		information.text = "<size=30><b>" + LocalizationManager.GetTextTranslation("Dostępne opcje:") + "</b></size>\n<align=\"left\"> ";
		if (optionText == LocalizationManager.GetTextTranslation("Prezes").ToUpper())
		{
			memberRank = MemberRank.Prezes;
			information.text += " " + LocalizationManager.GetTextTranslation("- rozwiąż spółkę  - rozdaj punkty ulepszeń - ustaw opis - ustaw rangę gracza - ustaw wymagania - wyrzuć gracza");
		}
		else if (optionText == LocalizationManager.GetTextTranslation("Prawa ręka").ToUpper())
		{
			memberRank = MemberRank.ZastepcaPrezesa;
			information.text += LocalizationManager.GetTextTranslation("- rozdaj punkty ulepszeń - ustaw opis - wyrzuć gracza(z rangą ZWYKŁA)");
		}
		else
		{
			// Any text that matches neither of the first two options lands here, including the
			// third option.
			memberRank = MemberRank.Zwykla;
			information.text += LocalizationManager.GetTextTranslation("- brak");
		}
		information.text += "</align>";
	}

	private void TryToSaveRank()
	{
		// Only the top rank asks for confirmation, because a successful save then lowers the local
		// player's own rank.
		if (memberRank == MemberRank.Prezes)
		{
			playerAndRankPanel.SetActive(false);
			question.SetActive(true);
		}
		else
		{
			SaveRank();
		}
	}

	private void SaveRank()
	{
		// The panel closes before the request and only its background stays visible until the
		// success callback closes Panel.Hidden.
		Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(base.gameObject);
		Singleton<PanelManager>.Instance.TryToClosePanel(Panel.PlayersRank);
		Singleton<ApiManager>.Instance.SavePlayersCompanyAndRank(playerNick, Singleton<Player>.Instance.company, memberRank.ToString(), delegate
		{
			Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Hidden);
			// Handing over the top rank demotes the local player to ZastepcaPrezesa and refreshes
			// the company options panel to match.
			if (memberRank == MemberRank.Prezes)
			{
				Singleton<Company>.Instance.player.rank = MemberRank.ZastepcaPrezesa.ToString();
				Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.CompanyOptions);
			}
			Singleton<CompanyMembers>.Instance.UpdateCompanyMembers(playerNick, memberRank);
		}, delegate
		{
			// On a lost connection the company options panel closes as well and the no-connection
			// handler runs.
			Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyOptions);
			Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
		}, delegate
		{
			// The third callback runs on a server error and only shows the server problem panel.
			Singleton<ProblemWithServer>.Instance.TryToShowPanel();
		});
	}
}
