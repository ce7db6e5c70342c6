/*
 * Drives the company daily-task tab by fetching company details and then the current mini-game
 * scores from the server, and building the tab only after both arrive. The tab shows the task
 * state, a results countdown, the team's summed points against a required total, and a ranked
 * score list. The task is open once the stored take-part time has passed and the server's solved
 * date is not inside the current evening window; otherwise the tab shows a waiting countdown with
 * a crystal-priced skip, or a finished state. OnTaskEnded repeats the same two fetches before
 * submitting a score, then starts the wait stored in the player's task data. Network or server
 * failures close the tab and show the matching error panel.
 */
using I2.Loc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CompanyTasks : Singleton<CompanyTasks>
{
    /// <summary>
    /// Length of the wait that OnTaskEnded starts. SkipWaitingTime moves the stored time back by
    /// this same amount, so one skip clears a fresh wait.
    /// </summary>
    [HideInInspector] public const float waitingTimeInHours = 1f;

    /// <summary>
    /// Read from the player in Start, so it must be set before any tab is built. Changes to it are
    /// persisted through SaveCompanyTasks.
    /// </summary>
    CompanyTasksData companyTasksData;

    const int crystalsCostForSkippingWaiting = 5;

    const int POINTS_REQUIRED_INITIAL_VALUE = 400;
    const int POINTS_REQUIRED_INCREMENT = 100;

    /// <summary>
    /// Target of the "time left" countdown, reset to the evening time each time the tab is built.
    /// </summary>
    DateTime timeWhenResultsAreAvailable;

    /// <summary>
    /// Seconds between updates of both countdown texts.
    /// </summary>
    float refreshInterval = 1f;

    MiniGameResults miniGameResults;

    /// <summary>
    /// Sum of every score in miniGameResults, recomputed after each fetch and shown against
    /// pointsRequired.
    /// </summary>
    long allPointsInYesterdaysTask;

    int pointsRequired;

    private void Start()
    {
        companyTasksData = Singleton<Player>.Instance.companyTasksData;
    }

    public void ShowTab()
    {
        // Shows an empty tab while the two requests are pending; the full panel replaces it in the
        // innermost callback.
        Singleton<Company>.Instance.selectedTab = CompanyTabs.Tasks;
        Singleton<PanelManager>.Instance.ShowEmptyTab(Panel.CompanyTasks);
        Singleton<ApiManager>.Instance.GetCompanyDetails(Singleton<Player>.Instance.company, delegate (JObject responseJObject)
        {
            // Results are requested only after company details arrive, because WasTaskSolvedToday
            // reads companyDetails when the tab is built.
            Singleton<Company>.Instance.companyDetails = JsonUtility.FromJson<CompanyDetails>(responseJObject.ToString());
            Singleton<ApiManager>.Instance.GetMiniGameResults(false,
                delegate (JObject resultsJObject)
                {
                    miniGameResults = JsonUtility.FromJson<MiniGameResults>(resultsJObject.ToString());
                    allPointsInYesterdaysTask = miniGameResults.scores.Sum(miniGameResult => miniGameResult.score);
                    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyTasks);
                    Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Spółka", Background.LargeWithTabs, Panel.CompanyTasks, false, null,
                        delegate (GameObject tab)
                        {
                            InformationInTab(tab);
                            Singleton<Company>.Instance.tabIsLoadingInformation = false;
                        }, delegate (GameObject tab)
                        {
                            // The refresh callback rebuilds from fresh server data by closing the
                            // panel and running the whole fetch sequence again.
                            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyTasks);
                            ShowTab();
                        }, null, null, null, false, false);
                }, OnNoInternetConnection, OnServerError);
        }, OnNoInternetConnection, OnServerError);
    }

    public void InformationInTab(GameObject tab)
    {
        pointsRequired = GetPointsRequired();
        bool taskSolvedToday = WasTaskSolvedToday();
        // Open only if the wait has elapsed and the task is not already solved. A solved task
        // always takes the finished branch below, whatever the wait time.
        bool availableTask = Player.DateTimeUtcNow() >= companyTasksData.timeWhenPlayerCanTakePart && !taskSolvedToday;

        TextMeshProUGUI stateText = tab.transform.Find("Daily task").GetComponent<TextMeshProUGUI>();
        Button takePartButton = tab.transform.Find("Take part or skip waiting").GetComponent<Button>();
        TextMeshProUGUI takePartButtonText = takePartButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();

        if (availableTask)
        {
            stateText.text = LocalizationManager.GetTextTranslation("Zadanie dzienne:");

            takePartButton.onClick.AddListener(delegate
            {
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyTasks);
                Singleton<Minigame>.Instance.StartMinigame();
            });

            takePartButtonText.text = LocalizationManager.GetTextTranslation("Weź udział");
        }
        else if (!taskSolvedToday)
        {
            InformationInTabWhenWaitingToTakePart(stateText, takePartButton, takePartButtonText);
        }
        else
        {
            // Finished state: the button is hidden and the state text cleared, so nothing can be
            // started or skipped.
            takePartButton.gameObject.SetActive(false);
            stateText.text = string.Empty;
        }

        timeWhenResultsAreAvailable = PeriodOfTime.GetEveningDateTime();

        TextMeshProUGUI leftTime = tab.transform.Find("Time left").GetComponent<TextMeshProUGUI>();
        // This coroutine and the one in UpdateWaitingTimeUI stop by themselves once their text
        // object is destroyed with the panel.
        StartCoroutine(UpdateTimeLeftUI(leftTime));
        StartCoroutine(Singleton<AppearanceOfText>.Instance.DisableAutoSize(leftTime));
        tab.transform.Find("Points/Text").GetComponent<TextMeshProUGUI>().text = taskSolvedToday ? LocalizationManager.GetTextTranslation("Ukończono") :
            DisplayedAmount.GetDisplayedAmount(allPointsInYesterdaysTask) + "/" + DisplayedAmount.GetDisplayedAmount(pointsRequired);
        tab.transform.Find("Points").GetComponent<Slider>().value = (float)allPointsInYesterdaysTask / pointsRequired;

        if (taskSolvedToday)
        {
            tab.transform.Find("Points/Task finished background").gameObject.SetActive(true);
        }

        tab.transform.Find("Yesterday's task").GetComponent<Button>().onClick.AddListener(ShowYesterdaysResults);

        ScrollRect resultsContainer = tab.transform.Find("Results container/Scroll rect").GetComponent<ScrollRect>();
        // The template row is cloned once per score and then destroyed in InstantiateResults.
        InstantiateResults(miniGameResults, resultsContainer.gameObject.transform.Find("Mask/Content/Result container").gameObject);
        StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.CompanyTasks, resultsContainer, true, true));
    }

    private void InformationInTabWhenWaitingToTakePart(TextMeshProUGUI stateText, Button takePartButton, TextMeshProUGUI crystalsCostTextBox)
    {
        stateText.text = LocalizationManager.GetTextTranslation("Zadanie dzienne:");
        // The text set on the line above is overwritten within the first coroutine step by the
        // version with the countdown.
        StartCoroutine(UpdateWaitingTimeUI(stateText));
        takePartButton.onClick.AddListener(SkipWaitingTime);
        PayButton payButton = takePartButton.gameObject.AddComponent<PayButton>();
        payButton.SetTypeAndPrice(PayButtonType.Crystals, crystalsCostForSkippingWaiting);
        crystalsCostTextBox.text = LocalizationManager.GetTextTranslation("Pomiń oczekiwanie") + " " + crystalsCostForSkippingWaiting.ToString() + " " + Sprites.crystalsSprite;
        // Schedules a panel refresh for the moment the wait ends (remaining seconds until the
        // take-part time), so the tab switches to the open state without user action.
        StartCoroutine(Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.CompanyTasks, (float)(companyTasksData.timeWhenPlayerCanTakePart - Player.DateTimeUtcNow()).TotalSeconds));
        StartCoroutine(Singleton<AppearanceOfText>.Instance.DisableAutoSize(stateText));
    }

    private void SkipWaitingTime()
    {
        // Example: a take-part time of 15:00 becomes 14:00. If the wait started at 14:00, the task
        // opens right away.
        companyTasksData.timeWhenPlayerCanTakePart = companyTasksData.timeWhenPlayerCanTakePart.AddHours(-waitingTimeInHours);
        Singleton<Player>.Instance.SaveCompanyTasks(companyTasksData);
        // Crystals are subtracted one frame later, after the data above is saved.
        StartCoroutine(Player.SubtractCrystalsInNextFrame(crystalsCostForSkippingWaiting));
        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.CompanyTasks);
    }

    private IEnumerator UpdateWaitingTimeUI(TextMeshProUGUI stateText)
    {
        // Unity's overloaded null check ends the loop once the text's object is destroyed.
        while (stateText != null)
        {
            stateText.text = "<align=\"center\">" + LocalizationManager.GetTextTranslation("Zadanie dzienne:") + "</align>\n" + LocalizationManager.GetTextTranslation("Dostępne za:") + " " + DisplayedLeftTime.WithoutSquareBrackets((float)(companyTasksData.timeWhenPlayerCanTakePart - Player.DateTimeUtcNow()).TotalSeconds);
            yield return new WaitForSeconds(refreshInterval);
        }
    }

    private IEnumerator UpdateTimeLeftUI(TextMeshProUGUI leftTime)
    {
        while (leftTime != null)
        {
            leftTime.text = LocalizationManager.GetTextTranslation("Pozostało:") + " " + DisplayedLeftTime.WithoutSquareBrackets((float)(timeWhenResultsAreAvailable - Player.DateTimeUtcNow()).TotalSeconds);
            yield return new WaitForSeconds(refreshInterval);
        }
    }

    public void OnTaskEnded(int earnedPoints, UnityAction onFinished, UnityAction onNoInternetConnection, UnityAction onServerError)
    {
        UnityAction startWaitingTime = delegate
        {
            // The wait is measured from when submission finishes, not from when the task started.
            companyTasksData.timeWhenPlayerCanTakePart = Player.DateTimeUtcNow().AddHours(waitingTimeInHours);
            Singleton<Player>.Instance.SaveCompanyTasks(companyTasksData);
        };
        // Appending the wait means it starts only on the success paths. The error callbacks never
        // run it, so a failed submission leaves the player free to retry.
        onFinished += startWaitingTime;

        Singleton<ApiManager>.Instance.GetCompanyDetails(Singleton<Player>.Instance.company, delegate (JObject responseJObject)
        {
            Singleton<Company>.Instance.companyDetails = JsonUtility.FromJson<CompanyDetails>(responseJObject.ToString());
            Singleton<ApiManager>.Instance.GetMiniGameResults(false,
                delegate (JObject resultsJObject)
                {
                    miniGameResults = JsonUtility.FromJson<MiniGameResults>(resultsJObject.ToString());
                    allPointsInYesterdaysTask = miniGameResults.scores.Sum(miniGameResult => miniGameResult.score);
                    // The score is sent only if the server has no solved date in the current
                    // window. Otherwise the run finishes without submitting, but the wait still
                    // starts.
                    if (!WasTaskSolvedToday())
                    {
                        Singleton<ApiManager>.Instance.SetMiniGameResult(earnedPoints, delegate { onFinished(); }, delegate { onNoInternetConnection(); }, delegate { onServerError(); });
                    }
                    else
                    {
                        onFinished();
                    }
                }, delegate { onNoInternetConnection(); }, delegate { onServerError(); });
        }, delegate { onNoInternetConnection(); }, delegate { onServerError(); });
    }

    bool WasTaskSolvedToday()
    {
        DateTime date = ParseDateTime.GetDate(Singleton<Company>.Instance.companyDetails.task_solved_date);
        DateTime eveningDateTime = PeriodOfTime.GetEveningDateTime();

        // Half-open window of one day ending at the evening time E: a solved date exactly at E
        // counts, while one exactly at E minus 24 hours does not.
        return (eveningDateTime.AddDays(-1) < date) && (date <= eveningDateTime);
    }

    private void ShowYesterdaysResults()
    {
        Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(gameObject);
        Singleton<ApiManager>.Instance.GetMiniGameResults(true,
            delegate (JObject responseJObject)
            {
                MiniGameResults yesterdaysResults = JsonUtility.FromJson<MiniGameResults>(responseJObject.ToString());
                Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.MediumRectangular, Panel.YesterdaysTasks, false, null,
                    delegate (GameObject panel)
                    {
                        ScrollRect resultsContainer = panel.transform.Find("Scroll rect").GetComponent<ScrollRect>();
                        InstantiateResults(yesterdaysResults, resultsContainer.transform.Find("Mask/Content/Result container").gameObject);
                        StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.YesterdaysTasks, resultsContainer, true, true));
                    }, null, null, null, null, false, false);
            },
            delegate
            {
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyTasks);
                Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
            },
            delegate
            {
                Singleton<ProblemWithServer>.Instance.TryToShowPanel();
            });
    }

    private void InstantiateResults(MiniGameResults miniGameResults, GameObject resultTemplate)
    {
        Transform parent = resultTemplate.transform.parent;
        int ordinalNumber = 0;

        // Highest score first. Ties keep their order from the server response, because
        // OrderByDescending is a stable sort.
        foreach (MiniGameResult miniGameResult in miniGameResults.scores.OrderByDescending(miniGameResult => miniGameResult.score))
        {
            // The local player's row is found by nick equality, so every entry sharing that nick
            // gets highlighted.
            bool isPlayer = miniGameResult.nick == Singleton<Player>.Instance.nick;

            GameObject playersResult = Instantiate(resultTemplate, parent);

            playersResult.transform.Find("Background").gameObject.SetActive(isPlayer);

            Text ordinalNumberInResult = playersResult.transform.Find("Ordinal number").gameObject.GetComponent<Text>();
            // Ranks are assigned by position after sorting, starting at 1, so tied scores still
            // get different ranks.
            ordinalNumberInResult.text = (++ordinalNumber).ToString();

            Text nicknameInResult = playersResult.transform.Find("Nick").gameObject.GetComponent<Text>();
            nicknameInResult.text = miniGameResult.nick.ToString();

            Text pointsInResult = playersResult.transform.Find("Points").gameObject.GetComponent<Text>();
            pointsInResult.text = miniGameResult.score.ToString();

            if (isPlayer)
            {
                Singleton<AppearanceOfText>.Instance.ResizeAndColor(new List<Text> { ordinalNumberInResult, nicknameInResult, pointsInResult }, new List<TextMeshProUGUI>());
            }
        }

        // Destroying the template leaves only the cloned rows. An empty score list therefore
        // leaves an empty container.
        Destroy(resultTemplate);
    }

    int GetPointsRequired()
    {
        int pointsBonus = Singleton<CompanyUpgrades>.Instance.GetEarnedPoints();
        // Example: a bonus of 3 gives 400 + 3 × 100 = 700 required points.
        return POINTS_REQUIRED_INITIAL_VALUE + pointsBonus * POINTS_REQUIRED_INCREMENT;
    }

    /// <summary>
    /// Used as the failure callback for both fetches in ShowTab, so the tab is closed before the
    /// no-connection handling takes over.
    /// </summary>
    private void OnNoInternetConnection()
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyTasks);
        Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
    }

    /// <summary>
    /// Same closing step as above, followed by the server-problem panel.
    /// </summary>
    private void OnServerError()
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyTasks);
        Singleton<ProblemWithServer>.Instance.TryToShowPanel();
    }
}
