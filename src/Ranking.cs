/*
 * Loads a money, fans or company ranking from the server and fills the Ranking panel with it.
 * ShowPanel requests the data and stores it in the player or company field, matching the requested
 * type. It then reopens the panel, whose callback sets up the tabs, one cloned row per ladder
 * entry, and the player's own result bar. Finally it scrolls toward the player's place. Clicking
 * an interactable tab calls ShowPanel again with that tab's type, so the whole flow repeats for
 * each switch.
 */
using I2.Loc;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Ranking : Singleton<Ranking>
{
	/// <summary>
	/// Every branch below reads this, so it must be set before the panel is filled.
	/// </summary>
	[HideInInspector]
	public RankingType firstOrSelectedTab;

	/// <summary>
	/// Written by UpdateMyResult and SetPlayersPositionInScrollRect, then read by
	/// InformationInPanel after they run.
	/// </summary>
	private float scrollRectFinalValue;

	private Sprite enabledTab;

	private Sprite disabledTab;

	/// <summary>
	/// Only the field matching the requested type is refreshed on each load; the other one keeps
	/// whatever it held before.
	/// </summary>
	private PlayerRankingJSON playersRanking;

	private CompanyRankingJSON companiesRanking;

	public void ShowPanel(RankingType rankingType, bool canUseSoundButton = true)
	{
		firstOrSelectedTab = rankingType;
		// Shows the background before the request so the panel area appears while the response is
		// pending.
		Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(base.gameObject);
		Singleton<ApiManager>.Instance.GetRanking(rankingType, delegate(Newtonsoft.Json.Linq.JObject response)
		{
			if (rankingType != RankingType.Company)
			{
				playersRanking = JsonConvert.DeserializeObject<PlayerRankingJSON>(response.ToString());
			}
			else
			{
				companiesRanking = JsonConvert.DeserializeObject<CompanyRankingJSON>(response.ToString());
			}
			// Closes any open Ranking panel first, so switching tabs replaces the panel instead of
			// stacking another one.
			Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Ranking);
			Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "Ranking", Background.Large, Panel.Ranking, canUseSoundButton, Direction.Right, delegate(GameObject panel)
			{
				InformationInPanel(panel);
			});
		}, delegate
		{
			Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Ranking);
			Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
		}, delegate
		{
			Singleton<ProblemWithServer>.Instance.TryToShowPanel();
		});
	}

	private void InformationInPanel(GameObject panel)
	{
		UpdateTabs(panel);
		UpdateRankingResults(panel);
		UpdateMyResult(panel);
		// This runs last because UpdateMyResult decides the scroll target that is passed here.
		StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(panel.transform.Find("Results container/Scroll rect").GetComponent<ScrollRect>(), scrollRectFinalValue));
	}

	private void SetPlayersPositionInScrollRect()
	{
		int offset = 8;
		int count = ((firstOrSelectedTab == RankingType.Company) ? companiesRanking.ladder.Count : playersRanking.ladder.Count);
		int middle = count / 2;
		int playersRank = ((firstOrSelectedTab == RankingType.Company) ? companiesRanking.current_company.rank : playersRanking.current_player.rank);
		// The middle == 0 guard covers ladders of zero or one entry, which would otherwise divide
		// by zero.
		float distanceFromMiddle = (middle == 0) ? 0f : ((float)Mathf.Abs(middle - playersRank) / middle);
		// If the rank is past the end of the ladder, the value of 1 set in UpdateMyResult is kept.
		if (playersRank <= count)
		{
			// Ranks above the middle are shifted up and ranks below it are shifted down, by up to
			// offset/2 = 4 places; the result is then normalized. Example with count 100: middle
			// is 50, and rank 10 gives distance 0.8. That gives 1 - (10 - 3.2)/100 = 0.932. Rank
			// 90 gives 1 - 93.2/100 = 0.068.
			scrollRectFinalValue = 1f - (playersRank - ((playersRank < middle) ? 1 : (-1)) * (offset / 2 * distanceFromMiddle)) / count;
		}
	}

	private void UpdateRankingResults(GameObject panel)
	{
		UpdateColumnNames(panel);
		InstantiateResults(panel);
	}

	private void UpdateColumnNames(GameObject panel)
	{
		GameObject gameObject = panel.transform.Find("Results container/Column names").gameObject;
		// Player tabs label the columns with player-name and country keys, while the company tab
		// uses name and member-count keys.
		gameObject.transform.Find("Nick or company name").GetComponent<TextMeshProUGUI>().text = ((firstOrSelectedTab != RankingType.Company) ? LocalizationManager.GetTextTranslation("Nick") : LocalizationManager.GetTextTranslation("Nazwa"));
		gameObject.transform.Find("Country or members").GetComponent<TextMeshProUGUI>().text = ((firstOrSelectedTab != RankingType.Company) ? LocalizationManager.GetTextTranslation("Kraj") : LocalizationManager.GetTextTranslation("Członków"));
		// The company tab also falls into the else branch, so it shows the Fans icon.
		if (firstOrSelectedTab == RankingType.Money)
		{
			gameObject.transform.Find("Money").GetComponent<Image>().enabled = true;
		}
		else
		{
			gameObject.transform.Find("Fans").GetComponent<Image>().enabled = true;
		}
	}

	private void InstantiateResults(GameObject panel)
	{
		// This row is a template: each ladder entry gets a clone placed under the same parent.
		GameObject gameObject = panel.transform.Find("Results container/Scroll rect/Mask/Content/Result container").gameObject;
		if (firstOrSelectedTab != RankingType.Company)
		{
			InstantiateMoneyOrFansRanking(gameObject);
		}
		else
		{
			InstantiateCompanyRanking(gameObject);
		}
		// Destroys the template after cloning so it does not show as an extra, empty row.
		Object.Destroy(gameObject);
	}

	private void InstantiateCompanyRanking(GameObject resultContainerPrefab)
	{
		int place = 0;
		foreach (CompanyResultJSON result in companiesRanking.ladder)
		{
			// The player's company row is found by name equality, and only that row gets its
			// background and colored text.
			bool isPlayersCompany = result.company_name == Singleton<Player>.Instance.company;
			GameObject row = Object.Instantiate(resultContainerPrefab, resultContainerPrefab.transform.parent);
			row.transform.Find("Background").gameObject.SetActive(isPlayersCompany);
			Text placeText = row.transform.Find("Place").gameObject.GetComponent<Text>();
			// Places are counted from the ladder's list order, starting at 1, not taken from any
			// rank field.
			placeText.text = ++place + ".";
			Text nameText = row.transform.Find("Nick or company name").gameObject.GetComponent<Text>();
			nameText.text = result.company_name;
			row.transform.Find("Country").gameObject.SetActive(value: false);
			Text membersText = row.transform.Find("Members").GetComponent<Text>();
			membersText.enabled = true;
			membersText.text = result.non_cheater_members_count.ToString();
			Text fansText = row.transform.Find("Money or fans").gameObject.GetComponent<Text>();
			fansText.text = DisplayedAmount.GetDisplayedAmount(result.fans_sum);
			if (isPlayersCompany)
			{
				Singleton<AppearanceOfText>.Instance.Color(new System.Collections.Generic.List<Text> { placeText, nameText, membersText, fansText });
			}
		}
	}

	private void InstantiateMoneyOrFansRanking(GameObject resultContainerPrefab)
	{
		int place = 0;
		foreach (PlayerResultJSON result in playersRanking.ladder)
		{
			bool isPlayer = result.nick == Singleton<Player>.Instance.nick;
			GameObject row = Object.Instantiate(resultContainerPrefab, resultContainerPrefab.transform.parent);
			row.transform.Find("Background").gameObject.SetActive(isPlayer);
			Text placeText = row.transform.Find("Place").gameObject.GetComponent<Text>();
			placeText.text = ++place + ".";
			Text nickText = row.transform.Find("Nick or company name").gameObject.GetComponent<Text>();
			nickText.text = result.nick;
			Image image = row.transform.Find("Country").gameObject.GetComponent<Image>();
			image.sprite = Singleton<Flags>.Instance.GetCountryFlag(result.country_code);
			// Hides the flag image when no sprite was returned for the country code.
			image.enabled = image.sprite != null;
			Text amountText = row.transform.Find("Money or fans").gameObject.GetComponent<Text>();
			// The Fans tab shows fans and the Money tab shows money_earned.
			amountText.text = DisplayedAmount.GetDisplayedAmount((firstOrSelectedTab != RankingType.Money) ? result.fans : result.money_earned);
			if (isPlayer)
			{
				Singleton<AppearanceOfText>.Instance.Color(new System.Collections.Generic.List<Text> { placeText, nickText, amountText });
			}
		}
	}

	private void UpdateMyResult(GameObject panel)
	{
		GameObject gameObject = panel.transform.Find("Results container/Player's result").gameObject;
		// Any exception while filling the bar hides it and reports Problem.Ranking instead of
		// letting it propagate.
		try
		{
			// Resets the scroll target to 1, which remains in place when the bar is hidden or the
			// rank is out of range.
			scrollRectFinalValue = 1f;
			bool isCompanyRanking = firstOrSelectedTab == RankingType.Company;
			if (ShouldHidePlayersResultContainer())
			{
				HidePlayersResultContainer(panel, gameObject);
				return;
			}
			SetPlayersPositionInScrollRect();
			gameObject.transform.Find("Place").GetComponent<Text>().text = ((!isCompanyRanking) ? playersRanking.current_player.rank.ToString() : companiesRanking.current_company.rank.ToString()) + ".";
			gameObject.transform.Find("Nick or company name").GetComponent<Text>().text = (isCompanyRanking ? companiesRanking.current_company.company_name : playersRanking.current_player.nick).ToString();
			Image image = gameObject.transform.Find("Country").gameObject.GetComponent<Image>();
			if (isCompanyRanking)
			{
				gameObject.transform.Find("Country").gameObject.SetActive(value: false);
				Text text = gameObject.transform.Find("Members").GetComponent<Text>();
				text.enabled = true;
				text.text = companiesRanking.current_company.non_cheater_members_count.ToString();
			}
			else
			{
				image.sprite = Singleton<Flags>.Instance.GetCountryFlag(playersRanking.current_player.country_code);
				image.enabled = image.sprite != null;
			}
			// For the player tabs, the amount comes from the local Player singleton rather than
			// the server response. For companies it is the response's fans_sum.
			gameObject.transform.Find("Money or fans").GetComponent<Text>().text = DisplayedAmount.GetDisplayedAmount(isCompanyRanking ? companiesRanking.current_company.fans_sum : ((firstOrSelectedTab != RankingType.Money) ? System.Convert.ToUInt64(Singleton<Player>.Instance.fans) : Singleton<Player>.Instance.earnedMoney));
		}
		catch
		{
			HidePlayersResultContainer(panel, gameObject);
			Singleton<ReportProblem>.Instance.ReportKnownProblem(Problem.Ranking);
		}
	}

	private void HidePlayersResultContainer(GameObject panel, GameObject playersResultContainer)
	{
		playersResultContainer.gameObject.SetActive(value: false);
		GameObject gameObject = panel.transform.Find("Results container/Scroll rect").gameObject;
		// Moves the scroll rect's bottom edge down 40 units into the space freed by the hidden
		// bar. It also clears the mask's bottom-left offset so the mask fills that space.
		gameObject.GetComponent<RectTransform>().offsetMin -= new Vector2(0f, 40f);
		gameObject.transform.Find("Mask").GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
	}

	private bool ShouldHidePlayersResultContainer()
	{
		if (firstOrSelectedTab == RankingType.Company)
		{
			// Only the company tab ever hides the bar, and only when the player belongs to no
			// company.
			return !Singleton<Company>.Instance.PlayerIsInCompany();
		}
		return false;
	}

	private void UpdateTabs(GameObject panel)
	{
		GameObject tabsContainer = panel.transform.Find("Tabs container").gameObject;
		Button moneyTab = tabsContainer.transform.Find("Money tab").GetComponent<Button>();
		Button fansTab = tabsContainer.transform.Find("Fans tab").GetComponent<Button>();
		Button companyTab = tabsContainer.transform.Find("Company tab").GetComponent<Button>();
		// Takes the money tab's current sprite as the enabled look and the fans tab's as the
		// disabled look. These sprites are then reused by UpdateTab.
		enabledTab = moneyTab.GetComponent<Image>().sprite;
		disabledTab = fansTab.GetComponent<Image>().sprite;
		// The tab for the current type is made non-interactable, and the other two stay clickable.
		if (firstOrSelectedTab == RankingType.Money)
		{
			UpdateTab(moneyTab, interactable: false, RankingType.Money);
			UpdateTab(fansTab, interactable: true, RankingType.Fans);
			UpdateTab(companyTab, interactable: true, RankingType.Company);
		}
		else if (firstOrSelectedTab == RankingType.Fans)
		{
			UpdateTab(moneyTab, interactable: true, RankingType.Money);
			UpdateTab(fansTab, interactable: false, RankingType.Fans);
			UpdateTab(companyTab, interactable: true, RankingType.Company);
		}
		else
		{
			UpdateTab(moneyTab, interactable: true, RankingType.Money);
			UpdateTab(fansTab, interactable: true, RankingType.Fans);
			UpdateTab(companyTab, interactable: false, RankingType.Company);
		}
	}

	private void UpdateTab(Button tab, bool interactable, RankingType rankingType)
	{
		tab.interactable = interactable;
		tab.GetComponent<Image>().sprite = (interactable ? enabledTab : disabledTab);
		if (interactable)
		{
			// Clicking a tab reloads the panel for that type with canUseSoundButton set to false.
			tab.onClick.AddListener(delegate
			{
				ShowPanel(rankingType, canUseSoundButton: false);
			});
		}
	}
}
