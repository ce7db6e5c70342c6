/*
 * Checks connectivity when the scene starts and, if online but without an API token, registers the
 * player with the server. When offline, the listed menu buttons are hidden and a closable
 * no-connection panel is shown. Registration is first tried with the fans-threshold flag set to
 * true; an error containing "does not exist" triggers one retry with the flag false. A token that
 * comes back is stored through XORCipher.Encrypt and the save is committed at once; other failures
 * hide the buttons, show the server-problem panel and report a known problem.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Checks whether the application has internet connection.
/// </summary>
public class NoInternetConnection : Singleton<NoInternetConnection>
{
    /// <summary>
    /// Determines whether the application has internet connection.
    /// </summary>
    [HideInInspector]
    public bool isOnline = true;
    /// <summary>
    /// Hidden both on lost connection and on server error; nothing in this class shows them again.
    /// </summary>
    public List<GameObject> menuButtonsToHide;

    /// <summary>
    /// Checks the internet connection state when the scene starts.
    /// </summary>
    void Start()
    {
        InternetConnectionChecker.CheckConnection((bool hasConnection) =>
        {
            if (!hasConnection)
            {
                OnNoInternetConnection();
            }
            else
            {
                // A stored token means registration is not needed, so only the flag is set.
                if (Singleton<ApiManager>.Instance.HasToken())
                    isOnline = true;
                else
                    OnPlayerDidNotReceiveTokenAfterImportingData(true);
            }
        });
    }

    /// <summary>
    /// Activated when game disconnects with server.
    /// </summary>
    public void OnNoInternetConnection()
    {
        // Acts as a one-shot guard: after the first call isOnline is false, so later calls do
        // nothing until it is set back to true.
        if (isOnline)
        {
            foreach (GameObject menuButton in menuButtonsToHide)
                menuButton.SetActive(false);

            TryToShowNoInternetConnectionPanel();
            isOnline = false;
        }
    }

    void TryToShowNoInternetConnectionPanel()
    {
        // Keeps a second copy of the panel from opening while one is already visible.
        if (Singleton<PanelManager>.Instance.IsPanelVisible(Panel.NoInternetConnection))
            return;

        Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.Dim, Panel.NoInternetConnection,
            true, Direction.Left, (obj) =>
        {
            obj.transform.Find("Close").GetComponent<Button>().onClick.AddListener(() =>
            {
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.NoInternetConnection);
            });
        }, null, null, null, null, false, false);
    }

    /// <summary>
    /// Activated when player do not receive token after importing her/his data through the API.
    /// </summary>
    /// <param name="passDataAboveFansThreshold">Determines whether player passed over the 'Fans' data threshold'.</param>
    void OnPlayerDidNotReceiveTokenAfterImportingData(bool passDataAboveFansThreshold)
    {
        Singleton<ApiManager>.Instance.Register(Singleton<Player>.Instance.nick,
            passDataAboveFansThreshold,
            (response) =>
            {
                JToken container = JObject.Parse(response.ToString());
                // A response without an "auth_token" key gives null, which counts as empty and
                // leads to OnServerError.
                string playerAuthToken = (string)container.SelectToken("auth_token");

                if (!string.IsNullOrEmpty(playerAuthToken))
                {
                    Singleton<ApiManager>.Instance.SetAuthToken(XORCipher.Encrypt(playerAuthToken));
                    // Commits right away so the new token is saved with the game data.
                    Singleton<SaveGame>.Instance.ForceInstantCommit();

                    // With the flag true, no stats are sent; only the retry with false uploads the
                    // country code, earned money and fans.
                    if (!passDataAboveFansThreshold)
                    {
                        if (!string.IsNullOrEmpty(Singleton<Player>.Instance.countryCode))
                        {
                            Singleton<ApiManager>.Instance.SavePlayersCountryCode(
                                Singleton<Player>.Instance.countryCode, null, null, null);
                        }

                        Singleton<ApiManager>.Instance.SavePlayersEarnedMoney();
                        Singleton<ApiManager>.Instance.SavePlayersFans();
                    }
                }
                else
                    OnServerError();
            },
            () =>
            {
                // Runs when the request cannot reach the server, reusing the no-connection path.
                OnNoInternetConnection();
            },
            (error) =>
            {
                // First call passes true; a "does not exist" error retries once with false, and
                // the same error on that retry goes to OnServerError, so there are at most two
                // attempts.
                if (error.Contains("does not exist") && passDataAboveFansThreshold)
                {
                    OnPlayerDidNotReceiveTokenAfterImportingData(false);
                }
                else
                {
                    OnServerError();
                }
            });
    }

    /// <summary>
    /// Activated when there is a problem with server that is unrelated to the internet connection.
    /// </summary>
    void OnServerError()
    {
        foreach (GameObject menuButton in menuButtonsToHide)
            menuButton.SetActive(false);

        Singleton<ProblemWithServer>.Instance.TryToShowPanel();
        // Unlike OnNoInternetConnection, this has no guard, so every call hides the buttons and
        // sends a report.
        isOnline = false;
        Singleton<ReportProblem>.Instance.ReportKnownProblem(Problem.TokenInVersion83);
    }
}
