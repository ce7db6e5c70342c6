/*
 * Runs the vote for a replacement company president and shows its results when the company members
 * tab opens. OnCompanyMembersTabWasShown checks stored timestamps in a fixed order: a recent
 * president login, then a finished vote, then whether this player has already been offered a vote.
 * Depending on the branch, it deletes votes on the server, shows the voting panel, or fetches
 * results and shows the newest unseen one. The persisted data object comes from Player in Start,
 * so it must be set before the tab is shown. It is saved again whenever the voting panel or a
 * results panel is shown.
 */
using I2.Loc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Buildings
{
    public class TakingOverCompany : Singleton<TakingOverCompany>
    {
        /// <summary>
        /// Per-player state saved through Player: when the voting panel was last offered and which
        /// result dates were already displayed.
        /// </summary>
        [HideInInspector]
        public TakingOverCompanyData data;

        /// <summary>
        /// Set only when the voting panel is built; OnPlayerWasSelected relies on it already
        /// existing.
        /// </summary>
        private Button voteButton;

        private string playerSelectedInDropdown;

        /// <summary>
        /// Login age threshold in days; test mode replaces it for the rest of the session.
        /// </summary>
        private double DaysSincePresidentLoggedIn = 7d;

        /// <summary>
        /// Shared by HasPlayerHadOpportunityToVote and DidVotingEnded, so a test-mode override in
        /// either one affects both.
        /// </summary>
        private double DaysSinceVotingStarted = 1d;

        public void OnCompanyMembersTabWasShown()
        {
            // The checks run in a fixed order. A recent president login means no vote is needed,
            // so only unseen results are checked.
            if (DidPresidentLoggedInInLastDays())
            {
                CheckIfThereAreResultsThatPlayerHasNotSeen();
            }
            else if (DidVotingEnded())
            {
                // After a vote ends, existing votes are deleted first. DeleteVotes then checks
                // results itself, so the else branch handles only the case with no votes.
                if (Singleton<Company>.Instance.companyDetails.has_votes == true)
                {
                    DeleteVotes();
                }
                else
                {
                    CheckIfThereAreResultsThatPlayerHasNotSeen();
                }
            }
            else if (HasPlayerHadOpportunityToVote() == false)
            {
                // The save happens right away, not when the delayed panel opens. This keeps a
                // quick reopen of the tab from queuing a second panel inside the voting window.
                StartCoroutine(ShowVotingPanel(0.5f));
                SaveVotingPanelWasShown();
            }
        }

        private void Start()
        {
            data = Singleton<Player>.Instance.takingOverCompanyData;
        }

        public void Vote()
        {
            // The voting panel closes and only a background stays up while the request is pending.
            // The callbacks then close that background or fall back to the members panel.
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Voting);
            Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(gameObject);

            UnityEngine.Events.UnityAction onVoted = delegate
            {
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Hidden);
            };

            UnityEngine.Events.UnityAction onNoInternetConnection = delegate
            {
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyMembers);
                Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
            };

            // Sends the nick chosen in the dropdown. It stays null if no selection event ever
            // fired.
            Singleton<ApiManager>.Instance.AddVote(playerSelectedInDropdown, onVoted, onNoInternetConnection,
                delegate
                {
                    Singleton<ProblemWithServer>.Instance.TryToShowPanel();
                });
        }

        private void DeleteVotes()
        {
            // After deletion, unseen results are checked. The members panel is refreshed only once
            // that check finishes or its results panel is closed.
            Singleton<ApiManager>.Instance.DeleteVotes(delegate
            {
                CheckIfThereAreResultsThatPlayerHasNotSeen(delegate
                {
                    Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.CompanyMembers);
                });
            });
        }
        private IEnumerator ShowVotingPanel(float time)
        {
            yield return new WaitForSeconds(time);
            Singleton<PanelManager>.Instance
                .ShowPanel(gameObject, string.Empty, Background.MediumOrange, Panel.Voting, false, null,
                delegate (GameObject panel)
                {
                    // Fills in the current president's nick. This assumes exactly one member
                    // returns true from IsPresident; FirstOrDefault yields null if none does.
                    panel.transform.Find("Information").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Prezes /1/ był nieobecny przez 7 dni. W celu ratowania spółki prosimy o wybór jego następcy:")
                        .Replace("/1/", Singleton<CompanyMembers>.Instance.companyMembers.company_members.FirstOrDefault(a => a.IsPresident()).nick);

                    var dropdown = panel.transform.Find("Player").GetComponent<Dropdown>();

                    // Every member except the president becomes a candidate. Options are appended
                    // to whatever the dropdown prefab already holds.
                    foreach (var member in Singleton<CompanyMembers>.Instance.companyMembers.company_members)
                    {
                        if (member.IsPresident() == false)
                        {
                            dropdown.options.Add(new Dropdown.OptionData(member.nick));
                        }
                    }
                    dropdown.onValueChanged.AddListener(delegate
                    {
                        // The option text is the nick, and it is what gets sent to the server.
                        OnPlayerWasSelected(dropdown.options[dropdown.value].text);
                    });

                    voteButton = panel.transform.Find("Vote").GetComponent<Button>();
                    voteButton.onClick.AddListener(Vote);
                },
                null, null, null, null, false, false);
        }

        private void SaveVotingPanelWasShown()
        {
            data.dateWhenVotingPanelWasShown = System.DateTime.UtcNow;
            Singleton<Player>.Instance.SaveTakingOverCompany(data);
        }

        private bool DidPresidentLoggedInInLastDays()
        {
            // In test mode, the field is overwritten with a much shorter threshold and never
            // restored.
            if (Singleton<Testing>.Instance.shorterTime == true)
            {
                DaysSincePresidentLoggedIn = 0.0013333333333333333;
            }
            // The login date comes from two server fields, and the president counts as active
            // while the elapsed days stay strictly below the threshold.
            return (System.DateTime.UtcNow - ParseDateTime.GetDate(Singleton<Company>.Instance.companyDetails.last_ceo_login_date, Singleton<Company>.Instance.companyDetails.last_ceo_login_date_csharp)).TotalDays < DaysSincePresidentLoggedIn;
        }

        private bool HasPlayerHadOpportunityToVote()
        {
            if (Singleton<Testing>.Instance.shorterTime == true)
            {
                DaysSinceVotingStarted = 0.0006666666666666666;
            }
            // A default DateTime (never shown) gives a huge elapsed span, so the result is false
            // and the panel is offered.
            return (System.DateTime.UtcNow - data.dateWhenVotingPanelWasShown).TotalDays < DaysSinceVotingStarted;
        }

        private bool DidVotingEnded()
        {
            if (Singleton<Testing>.Instance.shorterTime == true)
            {
                DaysSinceVotingStarted = 0.0006666666666666666;
            }
            // With no voting start date, the vote is treated as not ended, so the flow can move on
            // to offering the panel.
            if (string.IsNullOrEmpty(Singleton<Company>.Instance.companyDetails.voting_started_date) == true)
            {
                return false;
            }
            return (System.DateTime.UtcNow - ParseDateTime.GetDate(Singleton<Company>.Instance.companyDetails.voting_started_date, null)).TotalDays > DaysSinceVotingStarted;
        }

        private void OnPlayerWasSelected(string playerNick)
        {
            playerSelectedInDropdown = playerNick;
            voteButton.interactable = true;
        }

        private void CheckIfThereAreResultsThatPlayerHasNotSeen(UnityEngine.Events.UnityAction callback = null)
        {
            UnityEngine.Events.UnityAction<JObject> onServerRespond = delegate (JObject resultFromServer)
            {
                // The JObject is reserialized to text so it can be mapped onto
                // VotingResultsContainer.
                VotingResultsContainer results = JsonConvert.DeserializeObject<VotingResultsContainer>(resultFromServer.ToString());

                if (results.voting_results.Count > 0)
                {
                    // Only the last entry in the server's list is considered.
                    var lastVotingResult = results.voting_results.Last();

                    DateTime votingResultDate = ParseDateTime.GetDate(lastVotingResult.started_at, lastVotingResult.date);

                    // Shown only if not seen before and dated no later than one day after the
                    // panel was offered. For example, if the panel was shown on day 10 at 12:00, a
                    // result from day 11 at 10:00 qualifies, but one from day 12 does not.
                    if (data.datesOfShownVotingResults.Contains(votingResultDate) == false && data.dateWhenVotingPanelWasShown.AddDays(1) >= votingResultDate)
                    {
                        StartCoroutine(ShowResultsPanel(lastVotingResult, 0.5f, callback));
                        // Returning here hands the callback to the results panel, which runs it
                        // when the panel closes.
                        return;
                    }
                }
                callback?.Invoke();
            };

            Singleton<ApiManager>.Instance.GetVotingResults(onServerRespond);
        }

        private IEnumerator ShowResultsPanel(VotingResult lastVotingResult, float time, UnityEngine.Events.UnityAction callback)
        {
            yield return new WaitForSeconds(time);

            // Recorded before the panel opens, so the same result is not shown twice even if the
            // panel is dismissed early.
            SaveResultsThatShouldNotBeShown(ParseDateTime.GetDate(lastVotingResult.started_at, lastVotingResult.date));

            Singleton<PanelManager>.Instance
                .ShowPanel(gameObject, string.Empty, Background.MediumOrange, Panel.Results, false, null,
                delegate (GameObject panel)
                {
                    panel.transform.Find("1 place/Nick").GetComponent<TextMeshProUGUI>().text = lastVotingResult.first_place;
                    panel.transform.Find("2 place/Nick").GetComponent<TextMeshProUGUI>().text = lastVotingResult.second_place;
                    panel.transform.Find("3 place/Nick").GetComponent<TextMeshProUGUI>().text = lastVotingResult.third_place;
                },
                null, null, null, callback, false, false);
        }

        /// <summary>
        /// Dates are appended without a duplicate check. Callers filter duplicates with Contains
        /// beforehand.
        /// </summary>
        private void SaveResultsThatShouldNotBeShown(DateTime date)
        {
            data.datesOfShownVotingResults.Add(date);
            Singleton<Player>.Instance.SaveTakingOverCompany(data);
        }
    }
}
