/*
 * Builds modal UI panels from Resources prefabs on a canvas and tracks them in a list whose last
 * entry is the topmost panel. ShowPanel instantiates a dim backdrop, an optional framed background
 * with title and close button, and the panel prefab, then registers or reuses the panel's entry.
 * TryToClosePanel destroys those objects but keeps the entry at the front of the list, so its
 * callbacks and saved scroll position survive until the panel is shown again. Camera scrolling and
 * parking progressbar taps stay disabled while any panel is visible. Start must fill the prefab
 * path table before any panel other than Panel.Hidden is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PanelManager : Singleton<PanelManager>
{
    /// <summary>
    /// Holds one entry per panel type ever shown. Closed entries sit at the front with null
    /// objects, and the last entry is the one on top.
    /// </summary>
    private List<PanelContainer> visiblePanels = new List<PanelContainer>();
    /// <summary>
    /// Maps each panel type to its prefab path under "Panels/" in Resources. Panel.Hidden has no
    /// path because ShowPanel never loads a prefab for it.
    /// </summary>
    private Dictionary<Panel, string> panelFileNames = new Dictionary<Panel, string>();

    private void Start()
    {
        panelFileNames.Add(Panel.LoadSaveFromCloudQuestion, "Settings/Load Save from cloud question");
        panelFileNames.Add(Panel.RawMaterials, "Raw materials/Panel container");
        panelFileNames.Add(Panel.Mailbox, "Mailbox/Panel container");
        panelFileNames.Add(Panel.Map, "Information/Map");
        panelFileNames.Add(Panel.AllWorkers, "Human resources/All workers");
        panelFileNames.Add(Panel.ExplanationOfPerks, "Human resources/Explanation of perks panel");
        panelFileNames.Add(Panel.RecruitmentDepartment, "Human resources/Recruitment Department");
        panelFileNames.Add(Panel.Dismiss, "Human resources/Dismissal panel");
        panelFileNames.Add(Panel.Transfer, "Human resources/Transfer panel");
        panelFileNames.Add(Panel.Training, "Human resources/Training panel");
        panelFileNames.Add(Panel.ListOfCompanies, "Company/List of companies");
        panelFileNames.Add(Panel.CompanyRegistration, "Company/Company registration");
        panelFileNames.Add(Panel.JoiningCompany, "Company/Joining company");
        panelFileNames.Add(Panel.PasswordPanel, "Company/Company password");
        panelFileNames.Add(Panel.CompanyMembers, "Company/Company members");
        panelFileNames.Add(Panel.CompanyChat, "Company/Company chat");
        panelFileNames.Add(Panel.CompanyTasks, "Company/Company tasks");
        panelFileNames.Add(Panel.YesterdaysTasks, "Company/Yesterday's task panel");
        panelFileNames.Add(Panel.Minigame, "Company/Company minigame");
        panelFileNames.Add(Panel.MinigameResult, "Company/Company minigame result");
        panelFileNames.Add(Panel.CompanyUpgrades, "Company/Company upgrades");
        panelFileNames.Add(Panel.CompanyOptions, "Company/Company options");
        panelFileNames.Add(Panel.DissolveCompanyQuestion, "Company/Dissolve company question");
        panelFileNames.Add(Panel.DissolveCompanyConfirmation, "Company/Dissolve company confirmation");
        panelFileNames.Add(Panel.CompanyDescription, "Company/Company description");
        panelFileNames.Add(Panel.LeaveCompany, "Company/Leave company");
        panelFileNames.Add(Panel.CantLeaveCompany, "Company/Can't leave company");
        panelFileNames.Add(Panel.PlayersRank, "Company/Player's rank");
        panelFileNames.Add(Panel.CompanyRequirements, "Company/Company requirements");
        panelFileNames.Add(Panel.CompanyPasswordChange, "Company/Password change");
        panelFileNames.Add(Panel.KickPlayerOutOfCompany, "Company/Kick a player");
        panelFileNames.Add(Panel.OnLeavingCompany, "Information/Leaving company");
        panelFileNames.Add(Panel.Results, "Company/Results");
        panelFileNames.Add(Panel.Voting, "Company/Voting");
        panelFileNames.Add(Panel.AllCars, "Production/All cars");
        panelFileNames.Add(Panel.UpgradesOfCar, "Production/Upgrades of car");
        panelFileNames.Add(Panel.SelectTask, "Tasks/Select task");
        panelFileNames.Add(Panel.TaskSelected, "Tasks/Task selected");
        panelFileNames.Add(Panel.WaitingForNewTask, "Tasks/Waiting for a new task");
        panelFileNames.Add(Panel.DailyLogin, "Daily login/Panel container");
        panelFileNames.Add(Panel.Achievements, "Achievements/Panel container");
        panelFileNames.Add(Panel.ChoosingCountry, "Choosing Country/Panel container");
        panelFileNames.Add(Panel.Ranking, "Ranking/Panel container");
        panelFileNames.Add(Panel.FansBattle, "Fans battle/Panel container");
        panelFileNames.Add(Panel.Bonuses, "Bonuses/Panel container");
        panelFileNames.Add(Panel.BuyingCrystals, "Buying crystals/Panel container");
        panelFileNames.Add(Panel.PrestigeState, "Prestige/State panel");
        panelFileNames.Add(Panel.PrestigeOffer, "Prestige/Offer");
        panelFileNames.Add(Panel.BuildStand, "Build or upgrade building/Build stand");
        panelFileNames.Add(Panel.UpgradeStand, "Build or upgrade building/Upgrade stand");
        panelFileNames.Add(Panel.UpgradeParking, "Build or upgrade building/Upgrade parking");
        panelFileNames.Add(Panel.UpgradeStorehouse, "Build or upgrade building/Upgrade storehouse");
        panelFileNames.Add(Panel.Settings, "Settings/Panel container");
        panelFileNames.Add(Panel.Bankruptcy, "Bankruptcy/Panel container");
        panelFileNames.Add(Panel.ReportProblem, "Settings/Report problem");
        panelFileNames.Add(Panel.ReportProblemResult, "Settings/Report problem result");
        panelFileNames.Add(Panel.SaveGameCloudInformation, "Settings/Save game cloud information");
        panelFileNames.Add(Panel.LeavingGame, "Settings/Leaving game panel");
        panelFileNames.Add(Panel.NoInternetConnection, "Information/No internet connection");
        panelFileNames.Add(Panel.ProblemWithServer, "Information/Problem with server");
        panelFileNames.Add(Panel.PowerupInfo, "Powerups/Powerup info");
        panelFileNames.Add(Panel.Merchant, "Merchant/Panel");
        panelFileNames.Add(Panel.Congratulations, "Information/Congratulations");
        panelFileNames.Add(Panel.OfflineIncome, "Offline income/Panel container");
        panelFileNames.Add(Panel.SceneLoading, "Loading/Scene loading container");
        panelFileNames.Add(Panel.WaitingForServerResponse, "Loading/Waiting for server response container");
        
        // The table must cover every enum name but one, so adding a Panel member without a path
        // throws here at startup. A duplicate key would already have thrown from Add.
        if (panelFileNames.Count != Enum.GetNames(typeof(Panel)).Length - 1)
        {
            throw new Exception("panelFileNames dictionary does not have all file names.");
        }
    }
    
    public void ShowPanel(GameObject canvas, string title, Background background, Panel panel, bool showAnimation, Direction? direction, UnityAction<GameObject> onBeforePanelShow = null, UnityAction<GameObject> onAfterPanelShow = null, UnityAction<GameObject> refreshInformationInPanel = null, UnityAction onStartHidingAnimation = null, UnityAction onClosePanel = null, bool withCanvasGroup = false, bool hideCloseButtonImmediately = false)
    {
        // Opening any panel except the server wait overlay first closes a background-only overlay
        // made by ShowOnlyBackgroundForPanel.
        if (panel != Panel.WaitingForServerResponse)
        {
            TryToClosePanel(Panel.Hidden);
        }

        // The dim backdrop is always created. Its presence is what IsPanelVisible tests, so every
        // shown panel, even a Hidden one, counts as visible.
        GameObject backgroundBehindPanel = Instantiate(Resources.Load("Panels/Background/Background behind panel") as GameObject, canvas.transform);
        
        GameObject panelBackground = null;

        if (background != Background.Hidden)
        {
            // The prefab name comes from the Background enum member's name, so a member must match
            // a prefab in Panels/Background.
            panelBackground = Instantiate(Resources.Load("Panels/Background/" + background) as GameObject, canvas.transform);
        }

        if (!string.IsNullOrEmpty(title))
        {
            panelBackground.transform.Find("Title").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation(title);
        }

        if (background != Background.Hidden)
        {
            // The close button calls TryToClosePanel with this panel's type, so it closes this
            // entry even if other panels were opened later.
            Button closeButton = panelBackground.transform.Find(closeButtonName).GetComponent<Button>();

            if (hideCloseButtonImmediately)
            {
                closeButton.gameObject.SetActive(false);
            }
            else
            {
                closeButton.onClick.AddListener(() => TryToClosePanel(panel));
            }
        }

        // Panel.Hidden loads no prefab, so callbacks and the canvas group step get a null panel
        // object for it.
        GameObject panelObject = panel != Panel.Hidden ? Instantiate(Resources.Load("Panels/" + panelFileNames[panel]) as GameObject, canvas.transform) : null;
        
        // Reusing an existing entry keeps its scrollRect and saved verticalNormalizedPosition from
        // the last time it was open, while the objects and callbacks are replaced.
        PanelContainer panelContainer = visiblePanels.Any(x => x.type == panel) ? visiblePanels.First(x => x.type == panel) : new PanelContainer();
        panelContainer.type = panel;
        panelContainer.panelGameObjectsContainer.backgroundBehindPanel = backgroundBehindPanel;
        panelContainer.panelGameObjectsContainer.panelBackground = panelBackground;
        panelContainer.panelGameObjectsContainer.panel = panelObject;
        panelContainer.refreshPanel = onAfterPanelShow;
        panelContainer.refreshInformationInPanel = refreshInformationInPanel;
        panelContainer.onClosePanel = onClosePanel;
        
        // Removing and re-adding moves the entry to the end of the list, which makes this panel
        // the topmost one.
        visiblePanels.Remove(visiblePanels.FirstOrDefault(x => x.type == panel));
        visiblePanels.Add(panelContainer);

        // This runs after the entry is added, so only the new panel's backdrop stays active.
        UpdateBackgroundsForPanel();
        
        if (onBeforePanelShow != null)
        {
            onBeforePanelShow(panelObject);
        }

        if (withCanvasGroup)
        {
            // The panel starts fully transparent and stays invisible until other code raises the
            // alpha.
            var canvasGroup = panelObject.AddComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
        }
        
        // This runs after the entry is added, so a lookup through GetCompanyPanelBackground at
        // this point finds this panel's background.
        bool currentPanelNeedsBackgroundChange = Singleton<Company>.Instance.GetCompanyPanels().Any(x => x == panel);
        if (currentPanelNeedsBackgroundChange)
        {
            Singleton<Company>.Instance.UpdatePanelBackground();
        }

        if (showAnimation)
        {
            // The coroutine runs on this manager, and panelBackground is null when the background
            // is Hidden.
            StartCoroutine(Singleton<PanelAnimation>.Instance.Animation(panelBackground, panelObject, direction, onStartHidingAnimation));
        }

        // Input to the scene behind is blocked on every show and restored only in TryToClosePanel
        // once no panel is visible.
        ToggleScrollingScreenAndParkingProgressbarButton(false);
    }

    public void TryToClosePanel(Panel panel)
    {
        if (!IsPanelVisible(panel))
        {
            return;
        }

        // The entry is kept, not dropped, so its callbacks and scroll state can be reused when
        // ShowPanel reuses the entry.
        PanelContainer currentlyRemovedPanelContainer = visiblePanels.First(x => x.type == panel);

        if (currentlyRemovedPanelContainer.scrollRect != null)
        {
            // Saves the scroll position so SetScrollRect(Panel, ...) can restore it on the next
            // open.
            currentlyRemovedPanelContainer.verticalNormalizedPosition = currentlyRemovedPanelContainer.scrollRect.verticalNormalizedPosition;
        }

        if (currentlyRemovedPanelContainer.onClosePanel != null)
        {
            // Called before the objects are destroyed, so the callback can still read the panel's
            // objects.
            currentlyRemovedPanelContainer.onClosePanel();
        }

        PanelGameObjectsContainer panelGameObjectsContainer = currentlyRemovedPanelContainer.panelGameObjectsContainer;

        Destroy(panelGameObjectsContainer.backgroundBehindPanel);
        Destroy(panelGameObjectsContainer.panelBackground);
        Destroy(panelGameObjectsContainer.panel);

        // Nulling the references is what makes IsPanelVisible return false for this entry from now
        // on.
        panelGameObjectsContainer.backgroundBehindPanel = null;
        panelGameObjectsContainer.panelBackground = null;
        panelGameObjectsContainer.panel = null;

        currentlyRemovedPanelContainer.panelGameObjectsContainer = panelGameObjectsContainer;

        visiblePanels.Remove(currentlyRemovedPanelContainer);

        // Moving the closed entry to the front keeps it off the end, so UpdateBackgroundsForPanel
        // treats the next panel still open as the top one.
        visiblePanels.Insert(0, currentlyRemovedPanelContainer);

        UpdateBackgroundsForPanel();

        // With nested panels, closing the top one keeps input blocked until the last one is
        // closed.
        if (!IsAnyPanelVisible())
        {
            ToggleScrollingScreenAndParkingProgressbarButton(true);
        }
    }

    public void ShowEmptyTab(Panel panel)
    {
        // Opens the panel on this manager's own object, with a tabbed large frame and no
        // animation. The panel starts transparent through withCanvasGroup, and no refresh or close
        // callbacks are set.
        ShowPanel(this.gameObject, "Spółka", Background.LargeWithTabs, panel, false, null, null, null, null, null, null, true);
    }

    public void ShowOnlyBackgroundForPanel(GameObject parentObject)
    {
        // Only the dim backdrop is created and stored under Panel.Hidden. The next ShowPanel for
        // any panel other than WaitingForServerResponse removes it.
        ShowPanel(parentObject, "", Background.Hidden, Panel.Hidden, false, null);
    }

    /// <summary>
    /// The parameter is set false, then the scale is reset a frame later, then the parameter is set
    /// true a frame after that. The Animator thus sees it false on at least one update before it
    /// rises again.
    /// </summary>
    public IEnumerator StartPulseNotLoopAnimation(Animator animator)
    {
        animator.SetBool(notLoopAnimatorName, false);
        yield return null;
        animator.transform.localScale = new Vector3(1, 1, 1);
        yield return null;
        animator.SetBool(notLoopAnimatorName, true);
    }

    private const string notLoopAnimatorName = "Pulse not loop";

    public UnityEngine.UI.Button GetCloseButton(Panel type)
    {
        // First throws if the type was never shown. The type needs a framed background, since this
        // searches the background for the close button.
        return visiblePanels.First(x => x.type == type).panelGameObjectsContainer.panelBackground.transform.Find(closeButtonName).GetComponent<UnityEngine.UI.Button>();
    }

    private const string closeButtonName = "Close button";

    public IEnumerator SetScrollRect(ScrollRect scrollRect, float value)
    {
        // Waits one frame, then applies the value after the frame in which the coroutine was
        // started.
        yield return null;
        scrollRect.verticalNormalizedPosition = value;
    }

    public IEnumerator SetScrollRect(Panel panel, ScrollRect scrollRect, bool waitForNextFrame = true, bool scrollToTop = false)
    {
        // Registering the ScrollRect on the entry lets TryToClosePanel save its position on close.
        // The panel must already have been shown, or First throws.
        PanelContainer panelContainer = visiblePanels.First(x => x.type == panel);
        panelContainer.scrollRect = scrollRect;

        if (waitForNextFrame)
        {
            yield return null;
        }

        if (scrollToTop)
        {
            // In Unity, a vertical normalized position of 1 is the top of the content, and this
            // also overwrites the saved position.
            panelContainer.verticalNormalizedPosition = 1;
        }

        scrollRect.verticalNormalizedPosition = panelContainer.verticalNormalizedPosition;
    }

    /// <summary>
    /// Runs the onAfterPanelShow callback that ShowPanel stored, passing the current panel object.
    /// Nothing happens if the panel is closed or has no callback.
    /// </summary>
    public void TryToRefreshPanel(Panel panel)
    {
        if (IsPanelVisible(panel))
        {
            PanelContainer panelContainer = visiblePanels.First(x => x.type == panel);
            if (panelContainer.refreshPanel != null)
            {
                panelContainer.refreshPanel(panelContainer.panelGameObjectsContainer.panel);
            }
        }
    }
    
    public IEnumerator TryToRefreshPanel(Panel panel, float secondsForWaitForSecondsBeforePanelRefresh)
    {
        // Visibility is checked only after the wait, so a panel closed during the delay is not
        // refreshed. WaitForSeconds counts scaled time.
        yield return new WaitForSeconds(secondsForWaitForSecondsBeforePanelRefresh);

        if (IsPanelVisible(panel))
        {
            PanelContainer panelContainer = visiblePanels.First(x => x.type == panel);
            if (panelContainer.refreshPanel != null)
            {
                panelContainer.refreshPanel(panelContainer.panelGameObjectsContainer.panel);
            }
        }
    }

    public void TryToRefreshInformationInPanel(Panel panel)
    {
        if (IsPanelVisible(panel))
        {
            PanelContainer panelContainer = visiblePanels.First(x => x.type == panel);
            if (panelContainer.refreshInformationInPanel != null)
            {
                panelContainer.refreshInformationInPanel(panelContainer.panelGameObjectsContainer.panel);
            }
        }
    }

    public GameObject GetCompanyPanelBackground()
    {
        // Searches from the end, so the topmost company panel wins. If the only matching entries
        // are closed, their background is null, and with no matching entry Last throws.
        return visiblePanels.Last(x => Singleton<Company>.Instance.GetCompanyPanels().Any(y => y == x.type)).panelGameObjectsContainer.panelBackground;
    }

    public bool IsPanelVisible(Panel panel)
    {
        // Closed entries stay in the list, so visibility also requires the backdrop reference that
        // TryToClosePanel nulls.
        return visiblePanels.Any(x => x.type == panel) && visiblePanels.First(x => x.type == panel).panelGameObjectsContainer.backgroundBehindPanel != null;
    }

    private bool IsAnyPanelVisible()
    {
        return visiblePanels.Any(x => IsPanelVisible(x.type));
    }

    /// <summary>
    /// Activates the backdrop of the last entry only and deactivates all other live backdrops. Only
    /// one dim layer shows, under the top panel.
    /// </summary>
    private void UpdateBackgroundsForPanel()
    {
        foreach (PanelContainer panelContainer in visiblePanels)
        {
            if (panelContainer.panelGameObjectsContainer.backgroundBehindPanel != null)
            {
                panelContainer.panelGameObjectsContainer.backgroundBehindPanel.SetActive(panelContainer.type == visiblePanels.Last().type);
            }
        }
    }

    private void ToggleScrollingScreenAndParkingProgressbarButton(bool value)
    {
        // These static flags are shared with the camera and parking progressbar and are toggled
        // from here on every show and on closing the last panel.
        CameraSettings.canScroll = value;
        ParkingProgressbar.canTap = value;
    }
}
