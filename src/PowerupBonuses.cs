/*
 * Runs the timed kite and roe bonuses and keeps them going across sessions. Prepare loads the
 * saved remaining times once, re-enables the matching static effect flags and resumes a countdown
 * coroutine for each bonus still running. ActivateKiteBonus and ActivateRoeBonus set the flags and
 * start a fresh countdown. Each countdown updates its panel's "m:ss" label every 0.2 s and saves
 * the state at most about once a second. When the time runs out, it clears every flag in its
 * group, hides the panel, raises "powerupHidden" and saves one last time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PowerupBonuses : Singleton<PowerupBonuses>
{
    /// <summary>
    /// Minimum gap between saves made by AttemptToSavePowerupsState during a countdown.
    /// </summary>
    private const int SaveIntervalSeconds = 1;

    #region Inspector Fields
    public Transform panelsContainer;
    public GameObject kitePanel;
    public GameObject roePanel;

    // Panels infos
    public Text kitePanelTimeLeft;
    public Text roePanelTimeLeft;
    #endregion

    #region Fields
    /// <summary>
    /// Static flags read elsewhere. Each is set from the saved time on load and set or cleared by
    /// its countdown coroutine.
    /// </summary>
    public static bool kiteBonusIsActive;
    public static bool roeBonusIsActive;

    private PowerupInfoPanel powerupInfoPanel;
    private bool powerupsStateLoaded;
    private float kiteBonusTimeLeft;
    private float roeBonusTimeLeft;
    /// <summary>
    /// Start time of the throttle window used by AttemptToSavePowerupsState.
    /// </summary>
    private System.DateTime lastSaveTime;
    /// <summary>
    /// Id of the kite powerup whose timer runs. It is saved under "lastKitePowerupId" so the effect
    /// can be looked up again on load.
    /// </summary>
    private string kiteBonusPowerupId;
    private string roeBonusPowerupId;
    /// <summary>
    /// Seconds added to and then subtracted from each countdown's end time. It is replaced by
    /// AddOfflineTime, not added to.
    /// </summary>
    private float offlineTime;
    #endregion

    protected PowerupBonuses()
    {
    }

    #region Class Methods
    /// <summary>
    /// Static entry point that restores any saved bonuses on the singleton instance.
    /// </summary>
    public static void Prepare()
    {
        Instance._Prepare();
    }

    /// <summary>
    /// Copies the powerup's id and duration, turns on the static flag that matches its type, and
    /// starts a countdown. A type outside the three listed turns on no flag but still runs the
    /// timer and panel.
    /// </summary>
    public void ActivateKiteBonus(KitePowerup kitePowerup)
    {
        kiteBonusPowerupId = kitePowerup.powerupId;
        KitePowerupType type = kitePowerup.kitePowerupType;
        kiteBonusTimeLeft = kitePowerup.duration;

        if (type == KitePowerupType.CheaperBuildingsUpgrade)
        {
            KitePowerup.cheaperBuildingsUpgradePowerupIsOn = true;
        }
        else if (type == KitePowerupType.CheaperRawMaterials)
        {
            KitePowerup.cheaperRawMaterialsPowerupIsOn = true;
        }
        else if (type == KitePowerupType.HigherTapPower)
        {
            KitePowerup.higherTapPowerPowerupIsOn = true;
        }

        StartCoroutine(KiteBonusCoroutine());
    }

    public void ActivateRoeBonus(RoePowerup roePowerup)
    {
        roeBonusPowerupId = roePowerup.powerupId;
        RoePowerupType type = roePowerup.roePowerupType;
        roeBonusTimeLeft = roePowerup.duration;

        if (type == RoePowerupType.FasterCarsProduction)
        {
            RoePowerup.fasterCarsProductionPowerupIsOn = true;
        }
        else if (type == RoePowerupType.FasterCarsSelling)
        {
            RoePowerup.fasterCarsSellingPowerupIsOn = true;
        }
        else if (type == RoePowerupType.MoreExpensiveCars)
        {
            RoePowerup.moreExpensiveCarsPowerupIsOn = true;
        }

        StartCoroutine(RoeBonusCoroutine());
    }

    /// <summary>
    /// Overwrites any earlier value rather than adding to it.
    /// </summary>
    public void AddOfflineTime(int seconds)
    {
        offlineTime = seconds;
    }

    /// <summary>
    /// Does nothing until a kite bonus has been activated or loaded with a stored id.
    /// </summary>
    public void ShowKiteInformationPanel()
    {
        if (string.IsNullOrEmpty(kiteBonusPowerupId))
        {
            return;
        }
        KitePowerup kitePowerup = PowerupsController.GetKitePowerupById(kiteBonusPowerupId);
        GetPowerupInfoPanel().Show(kitePowerup);
    }

    public void ShowRoeInformationPanel()
    {
        if (string.IsNullOrEmpty(roeBonusPowerupId))
        {
            return;
        }
        RoePowerup roePowerup = PowerupsController.GetRoePowerupById(roeBonusPowerupId);
        GetPowerupInfoPanel().Show(roePowerup);
    }
    #endregion

    #region Private Methods
    private void _Prepare()
    {
        // Starting the throttle window now means the first periodic save waits at least
        // SaveIntervalSeconds.
        lastSaveTime = System.DateTime.UtcNow;
        // Must run before the checks below, because it sets the static active flags they read.
        _LoadPowerupsState();
        if (kiteBonusIsActive)
        {
            StartCoroutine(KiteBonusCoroutine());
        }
        if (roeBonusIsActive)
        {
            StartCoroutine(RoeBonusCoroutine());
        }
    }

    private IEnumerator KiteBonusCoroutine()
    {
        kiteBonusIsActive = true;
        kitePanel.SetActive(true);
        // The end point is fixed once, so the remaining time follows elapsed game time. For
        // example, with 90 s left and offlineTime 0, after 30 s endTime - Time.time gives 60.
        float endTime = Time.time + kiteBonusTimeLeft + offlineTime;
        while (kiteBonusTimeLeft > 0)
        {
            // If offlineTime has not changed since the start, it cancels out here and the result
            // is the starting remaining time minus the elapsed time.
            kiteBonusTimeLeft = endTime - Time.time - offlineTime;
            UpdateBonusesPanelKite();
            AttemptToSavePowerupsState();
            yield return new WaitForSeconds(0.2f);
        }
        // The loop exits once the remaining time is zero or less. That value is saved next, so a
        // later load treats the bonus as inactive.
        DeactivateKiteBonus();
        kiteBonusIsActive = false;
        SavePowerupsState();
    }

    /// <summary>
    /// Clears all three kite flags regardless of which type was active.
    /// </summary>
    private void DeactivateKiteBonus()
    {
        kiteBonusIsActive = false;
        KitePowerup.cheaperBuildingsUpgradePowerupIsOn = false;
        KitePowerup.cheaperRawMaterialsPowerupIsOn = false;
        KitePowerup.higherTapPowerPowerupIsOn = false;
        kitePanel.SetActive(false);
        EventManager.TriggerEvent<string>("powerupHidden", "Kite");
    }

    private void UpdateBonusesPanelKite()
    {
        // Only minutes and seconds are shown, so hours are dropped. For example, 125.4 s gives
        // Minutes 2 and Seconds 5, shown as "2:05".
        var ts = System.TimeSpan.FromSeconds(kiteBonusTimeLeft);
        kitePanelTimeLeft.text = ts.Minutes + ":" + ts.Seconds.ToString("00");
    }

    private IEnumerator RoeBonusCoroutine()
    {
        roeBonusIsActive = true;
        roePanel.SetActive(true);
        // Uses the same end-time arithmetic as the kite countdown.
        float endTime = Time.time + roeBonusTimeLeft + offlineTime;
        while (roeBonusTimeLeft > 0)
        {
            roeBonusTimeLeft = endTime - Time.time - offlineTime;
            UpdateBonusesPanelRoe();
            AttemptToSavePowerupsState();
            yield return new WaitForSeconds(0.2f);
        }
        DeactivateRoeBonus();
        roeBonusIsActive = false;
        SavePowerupsState();
    }

    private void DeactivateRoeBonus()
    {
        roeBonusIsActive = false;
        RoePowerup.fasterCarsProductionPowerupIsOn = false;
        RoePowerup.fasterCarsSellingPowerupIsOn = false;
        RoePowerup.moreExpensiveCarsPowerupIsOn = false;
        roePanel.SetActive(false);
        EventManager.TriggerEvent<string>("powerupHidden", "Roe");
    }

    private void UpdateBonusesPanelRoe()
    {
        var ts = System.TimeSpan.FromSeconds(roeBonusTimeLeft);
        roePanelTimeLeft.text = ts.Minutes + ":" + ts.Seconds.ToString("00");
    }

    /// <summary>
    /// Both times are always written. Ids are written only while their bonus is active, so an
    /// expired bonus keeps its last stored id.
    /// </summary>
    private void SavePowerupsState()
    {
        SaveGame.SaveFloat("kiteBonusTimeLeft", kiteBonusTimeLeft, false);
        SaveGame.SaveFloat("roeBonusTimeLeft", roeBonusTimeLeft, false);
        if (kiteBonusIsActive)
        {
            SaveGame.SaveString("lastKitePowerupId", kiteBonusPowerupId, false);
        }
        if (roeBonusIsActive)
        {
            SaveGame.SaveString("lastRoePowerupId", roeBonusPowerupId, false);
        }
        lastSaveTime = System.DateTime.UtcNow;
    }

    private void _LoadPowerupsState()
    {
        // Stops a second call on this instance from reloading and resetting the times a running
        // countdown is using.
        if (powerupsStateLoaded)
        {
            return;
        }
        kiteBonusTimeLeft = SaveGame.GetFloat("kiteBonusTimeLeft", 0f);
        roeBonusTimeLeft = SaveGame.GetFloat("roeBonusTimeLeft", 0f);
        // Any saved time above zero counts as active, including when no matching powerup is found
        // below.
        kiteBonusIsActive = kiteBonusTimeLeft > 0;
        roeBonusIsActive = roeBonusTimeLeft > 0;
        if (kiteBonusIsActive)
        {
            kiteBonusPowerupId = SaveGame.GetString("lastKitePowerupId", null);
            KitePowerup kite = PowerupsController.GetKitePowerupById(kiteBonusPowerupId);
            // If the stored id no longer resolves to a powerup, no effect flag is set, but Prepare
            // still runs the countdown and shows the panel.
            if (kite != null)
            {
                if (kite.kitePowerupType == KitePowerupType.CheaperBuildingsUpgrade)
                {
                    KitePowerup.cheaperBuildingsUpgradePowerupIsOn = true;
                }
                else if (kite.kitePowerupType == KitePowerupType.CheaperRawMaterials)
                {
                    KitePowerup.cheaperRawMaterialsPowerupIsOn = true;
                }
                else if (kite.kitePowerupType == KitePowerupType.HigherTapPower)
                {
                    KitePowerup.higherTapPowerPowerupIsOn = true;
                }
            }
        }

        if (roeBonusIsActive)
        {
            roeBonusPowerupId = SaveGame.GetString("lastRoePowerupId", null);
            RoePowerup roe = PowerupsController.GetRoePowerupById(roeBonusPowerupId);
            if (roe != null)
            {
                if (roe.roePowerupType == RoePowerupType.FasterCarsProduction)
                {
                    RoePowerup.fasterCarsProductionPowerupIsOn = true;
                }
                else if (roe.roePowerupType == RoePowerupType.FasterCarsSelling)
                {
                    RoePowerup.fasterCarsSellingPowerupIsOn = true;
                }
                else if (roe.roePowerupType == RoePowerupType.MoreExpensiveCars)
                {
                    RoePowerup.moreExpensiveCarsPowerupIsOn = true;
                }
            }
        }

        powerupsStateLoaded = true;
    }

    private void AttemptToSavePowerupsState()
    {
        // Saves only when more than one second has passed since the last save, so the 0.2 s ticks
        // of both countdowns share the same throttle.
        if (System.DateTime.UtcNow - lastSaveTime > System.TimeSpan.FromSeconds(SaveIntervalSeconds))
        {
            SavePowerupsState();
        }
    }

    /// <summary>
    /// Opens the info panel if it is not visible. It returns the component cached by
    /// OnPowerupInfoPanelShown, which is assigned only when PanelManager invokes that callback.
    /// </summary>
    private PowerupInfoPanel GetPowerupInfoPanel()
    {
        if (!Singleton<PanelManager>.Instance.IsPanelVisible(Panel.PowerupInfo))
        {
            Singleton<PanelManager>.Instance.ShowPanel(panelsContainer.gameObject, string.Empty, Background.SmallToMedium, Panel.PowerupInfo, true, Direction.Bottom, OnPowerupInfoPanelShown, null, null, null, null, false, false);
        }
        return powerupInfoPanel;
    }

    private void OnPowerupInfoPanelShown(GameObject panel)
    {
        powerupInfoPanel = panel.GetComponent<PowerupInfoPanel>();
    }
    #endregion
}
