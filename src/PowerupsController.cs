/*
 * Manages the game's powerups, grouped into four pools: plane, gnome, kite and roe. Awake fills
 * the pools and the shared static position lists from child transforms. Preparation runs once,
 * either in Start if the save is already loaded or when the load-completed event fires, and draws
 * one random powerup per pool. Hidden and clicked events route back by type string to the matching
 * pool. Other systems read active kite and roe bonuses through the factor getters and GetPowerUps,
 * which depend on static flags on KitePowerup, RoePowerup and PowerupBonuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Production_line;
using Production_line.OfflineIncome;
using UnityEngine;

public class PowerupsController : Singleton<PowerupsController>
{
    /// <summary>
    /// Each pool is filled once in FindPowerups, one entry per child of the matching container, in
    /// child order.
    /// </summary>
    private readonly List<PlanePowerup> planePowerups = new List<PlanePowerup>();
    private readonly List<GnomePowerup> gnomePowerups = new List<GnomePowerup>();
    private readonly List<KitePowerup> kitePowerups = new List<KitePowerup>();
    private readonly List<RoePowerup> roePowerups = new List<RoePowerup>();

    public static bool isTestingMode = false;
    private const float TestingShowUpTimeoutMin = 2f;
    private const float TestingShowUpTimeoutMax = 5f;
    private const string TestingMessage = "Powerups are using shortened testing show up timeouts. Be sure to change `PowerupsController.isTestingMode` to `false` before building APK.";

    public static Vector2 initialPosition = new Vector2(-10f, 0);

    /// <summary>
    /// These are static and shared, so FindPowerupsPositions clears them before refilling;
    /// otherwise a second instance would append duplicate transforms.
    /// </summary>
    public static readonly List<Transform> gnomePositions = new List<Transform>();
    public static readonly List<Transform> kitePositions = new List<Transform>();
    public static readonly List<Transform> roePositions = new List<Transform>();

    [SerializeField] private Transform _planePowerupsContainer;
    [SerializeField] private Transform _gnomePowerupsContainer;
    [SerializeField] private Transform _kitePowerupsContainer;
    [SerializeField] private Transform _roePowerupsContainer;

    [SerializeField] private Transform _gnomePositionsContainer;
    [SerializeField] private Transform _kitePositionsContainer;
    [SerializeField] private Transform _roePositionsContainer;

    /// <summary>
    /// Guards Prepare, which can be reached both from Start and from the load-completed event.
    /// </summary>
    private bool _isPrepared;

    protected PowerupsController()
    {

    }

    /// <summary>
    /// Builds the list only from the roe powerup whose id matches the saved "lastRoePowerupId", and
    /// only while the roe bonus is active. Each bonus is passed on as its extra fraction, so a
    /// bonusFactor of 1.25 becomes 0.25m. Roe types with no branch below add nothing.
    /// </summary>
    public List<IPowerUp> GetPowerUps()
    {
        var allPowerUps = new List<IPowerUp>();
        foreach (var roePowerup in roePowerups.Where(powerup => PowerupBonuses.roeBonusIsActive && powerup.powerupId == SaveGame.GetString("lastRoePowerupId")))
        {
            if (roePowerup.roePowerupType == RoePowerupType.FasterCarsSelling)
            {
                allPowerUps.Add(new FasterCarSellingPowerUp((decimal)(roePowerup.bonusFactor - 1f), roePowerup.duration));
            }
            else if (roePowerup.roePowerupType == RoePowerupType.FasterCarsProduction)
            {
                allPowerUps.Add(new FasterCarProductionPowerUp(
                    (decimal)(roePowerup.bonusFactor - 1f), roePowerup.duration));
            }
            else if (roePowerup.roePowerupType == RoePowerupType.MoreExpensiveCars)
            {
                allPowerUps.Add(new EarningPowerUp((decimal)(roePowerup.bonusFactor - 1f), roePowerup.duration));
            }
        }
        // Only the cheaper-raw-materials kite type is reported here. Other kite types are read
        // through their own factor getters.
        var cheaperRawMaterialsKitePowerup = kitePowerups.FirstOrDefault(powerup => PowerupBonuses.kiteBonusIsActive && powerup.powerupId == SaveGame.GetString("lastKitePowerupId") && powerup.kitePowerupType == KitePowerupType.CheaperRawMaterials);
        if (cheaperRawMaterialsKitePowerup != null)
        {
            allPowerUps.Add(new CheaperResourcesPowerUp((decimal)(cheaperRawMaterialsKitePowerup.bonusFactor - 1f), cheaperRawMaterialsKitePowerup.duration));
        }
        return allPowerUps;
    }

    /// <summary>
    /// Returns 1 when the bonus is off. Otherwise it returns 1 minus the factor's distance from 1,
    /// so the result is below 1 on either side. A bonusFactor of 1.5 gives 0.5, and 0.8 gives 0.8.
    /// </summary>
    public float GetFasterCarsProductionFactor()
    {
        if (!RoePowerup.fasterCarsProductionPowerupIsOn)
        {
            return 1f;
        }

        const float baseFactor = 1f;
        const float optimalFactor = 1f;
        return baseFactor - Mathf.Abs(optimalFactor - roePowerups.FirstOrDefault(powerup =>
            powerup.roePowerupType == RoePowerupType.FasterCarsProduction).bonusFactor);
    }

    /// <summary>
    /// Uses the same 1 − |1 − bonusFactor| form as the production factor, for example 1.3 giving
    /// 0.7. The first kite of this type is used, whether or not it was the one shown.
    /// </summary>
    public float GetCheaperRawMaterialsFactor()
    {
        if (!KitePowerup.cheaperRawMaterialsPowerupIsOn)
        {
            return 1f;
        }

        const float baseFactor = 1f;
        const float optimalFactor = 1f;
        return baseFactor - Mathf.Abs(optimalFactor - kitePowerups.FirstOrDefault(powerup =>
            powerup.kitePowerupType == KitePowerupType.CheaperRawMaterials).bonusFactor);
    }

    /// <summary>
    /// Same shape as the other cost factors: 1 when off, else 1 − |1 − bonusFactor|. A bonusFactor
    /// of 1.2 gives 0.8.
    /// </summary>
    public float GetCheaperBuildingsUpgradeFactor()
    {
        if (!KitePowerup.cheaperBuildingsUpgradePowerupIsOn)
        {
            return 1f;
        }

        const float baseFactor = 1f;
        const float optimalFactor = 1f;
        return baseFactor - Mathf.Abs(optimalFactor -
               kitePowerups.FirstOrDefault(
                   powerup => powerup.kitePowerupType == KitePowerupType.CheaperBuildingsUpgrade).bonusFactor);
    }

    /// <summary>
    /// Same form as the production factor, taken from the first roe powerup of the selling type.
    /// </summary>
    public float GetFasterCarsSellingFactor()
    {
        if (!RoePowerup.fasterCarsSellingPowerupIsOn)
        {
            return 1f;
        }

        const float baseFactor = 1f;
        const float optimalFactor = 1f;
        return baseFactor - Mathf.Abs(optimalFactor - roePowerups.FirstOrDefault(
                                          powerup =>
                                              powerup.roePowerupType == RoePowerupType.FasterCarsSelling).bonusFactor);
    }

    /// <summary>
    /// The neutral value here is 0 rather than 1, because the result is the added fraction: a
    /// bonusFactor of 1.4 returns 0.4.
    /// </summary>
    public float GetHigherTapPowerFactor()
    {
        if (!KitePowerup.higherTapPowerPowerupIsOn)
        {
            return 0f;
        }

        return kitePowerups.FirstOrDefault(powerup => powerup.kitePowerupType == KitePowerupType.HigherTapPower).bonusFactor - 1f;
    }

    /// <summary>
    /// Unlike the other getters, the raw bonusFactor is returned, so 1.5 means a 1.5× multiplier
    /// and 1 is neutral.
    /// </summary>
    public float GetMoreExpensiveCarsFactor()
    {
        if (!RoePowerup.moreExpensiveCarsPowerupIsOn)
        {
            return 1f;
        }

        return roePowerups
            .FirstOrDefault(powerup => powerup.roePowerupType == RoePowerupType.MoreExpensiveCars).bonusFactor;
    }

    /// <summary>
    /// Linear search over the singleton's kite pool. It returns null when no id matches, and the
    /// first match if ids repeat.
    /// </summary>
    public static KitePowerup GetKitePowerupById(string id)
    {
        foreach (var kitePowerup in Instance.kitePowerups)
        {
            if (kitePowerup.powerupId == id)
            {
                return kitePowerup;
            }
        }

        return null;
    }

    public static RoePowerup GetRoePowerupById(string id)
    {
        foreach (var roePowerup in Instance.roePowerups)
        {
            if (roePowerup.powerupId == id)
            {
                return roePowerup;
            }
        }

        return null;
    }

    /// <summary>
    /// Logs the warning on every call, then draws a float timeout between the two testing bounds.
    /// </summary>
    public static float GetRandomTestingTimeout()
    {
        Debug.LogWarning(TestingMessage);
        return UnityEngine.Random.Range(TestingShowUpTimeoutMin, TestingShowUpTimeoutMax);
    }

    /// <summary>
    /// Runs before OnEnable and Start, so the pools and positions exist before any Prepare or event
    /// handler touches them.
    /// </summary>
    private void Awake()
    {
        FindPowerupsPositions();
        FindPowerups();
    }

    /// <summary>
    /// Covers a save that finished loading before this object started. The load-completed listener
    /// covers the later case.
    /// </summary>
    private void Start()
    {
        if (SaveGame.IsGameLoaded())
        {
            Prepare();
        }
    }

    /// <summary>
    /// Listeners are registered while enabled and removed in OnDisable with the same delegates, so
    /// they stay balanced.
    /// </summary>
    private void OnEnable()
    {
        EventManager.AddListener("saveGameLoadingCompleted", Prepare);
        EventManager.AddListener<string>("powerupHidden", OnPowerupHidden);
        EventManager.AddListener<string, string>("powerupClicked", OnPowerupClicked);
    }

    private void OnDisable()
    {
        EventManager.RemoveListener("saveGameLoadingCompleted", Prepare);
        EventManager.RemoveListener<string>("powerupHidden", OnPowerupHidden);
        EventManager.RemoveListener<string, string>("powerupClicked",
            OnPowerupClicked);
    }

    /// <summary>
    /// Each child is expected to carry the matching component. A child without one adds whatever
    /// GetComponent returns.
    /// </summary>
    private void FindPowerups()
    {
        foreach (Transform powerup in _planePowerupsContainer)
        {
            planePowerups.Add(powerup.GetComponent<PlanePowerup>());
        }

        foreach (Transform powerup in _gnomePowerupsContainer)
        {
            gnomePowerups.Add(powerup.GetComponent<GnomePowerup>());
        }

        foreach (Transform powerup in _kitePowerupsContainer)
        {
            kitePowerups.Add(powerup.GetComponent<KitePowerup>());
        }

        foreach (Transform powerup in _roePowerupsContainer)
        {
            roePowerups.Add(powerup.GetComponent<RoePowerup>());
        }
    }

    private void FindPowerupsPositions()
    {
        gnomePositions.Clear();
        kitePositions.Clear();
        roePositions.Clear();

        foreach (Transform position in _gnomePositionsContainer)
        {
            gnomePositions.Add(position);
        }

        foreach (Transform position in _kitePositionsContainer)
        {
            kitePositions.Add(position);
        }

        foreach (Transform position in _roePositionsContainer)
        {
            roePositions.Add(position);
        }
    }

    /// <summary>
    /// Both plane variants draw from the single plane pool. Unrecognized type strings are ignored.
    /// </summary>
    private void OnPowerupHidden(string powerupType)
    {
        switch (powerupType)
        {
            case "Plane":
                PrepareNextPlanePowerup();
                break;
            case "Fast plane":
                PrepareNextPlanePowerup();
                break;
            case "Kite":
                PrepareNextKitePowerup();
                break;
            case "Roe":
                PrepareNextRoePowerup();
                break;
            case "Gnome":
                PrepareNextGnomePowerup();
                break;
        }
    }

    private void OnPowerupClicked(string powerupType, string powerupId)
    {
        var powerup = FindPowerupById(powerupType, powerupId);
        powerup.OnPowerupClick();
    }

    /// <summary>
    /// Plane and gnome are always prepared. Kite and roe are prepared only when no bonus of their
    /// kind is active, checked after PowerupBonuses.Prepare has run.
    /// </summary>
    private void Prepare()
    {
        if (_isPrepared)
        {
            return;
        }

        _isPrepared = true;

        PrepareNextPlanePowerup();
        PrepareNextGnomePowerup();
        PowerupBonuses.Prepare();

        if (!PowerupBonuses.kiteBonusIsActive)
        {
            PrepareNextKitePowerup();
        }

        if (!PowerupBonuses.roeBonusIsActive)
        {
            PrepareNextRoePowerup();
        }
    }

    private void PrepareNextPlanePowerup()
    {
        // Integer Random.Range excludes its upper bound, so the index is always valid for a
        // non-empty pool. The pool needs at least one child, because Range(0, 0) returns 0.
        var index = UnityEngine.Random.Range(0, planePowerups.Count);
        var planePowerup = planePowerups[index];
        planePowerup.Prepare();
    }

    private void PrepareNextGnomePowerup()
    {
        var index = UnityEngine.Random.Range(0, gnomePowerups.Count);
        var gnomePowerup = gnomePowerups[index];
        gnomePowerup.Prepare();
    }

    private void PrepareNextKitePowerup()
    {
        var index = UnityEngine.Random.Range(0, kitePowerups.Count);
        var kitePowerup = kitePowerups[index];
        kitePowerup.Prepare();
    }

    private void PrepareNextRoePowerup()
    {
        var index = UnityEngine.Random.Range(0, roePowerups.Count);
        var roePowerup = roePowerups[index];
        roePowerup.Prepare();
    }

    /// <summary>
    /// Mirrors the type strings in OnPowerupHidden. It returns null for an unknown type or an id
    /// that is not found.
    /// </summary>
    private DefaultPowerup FindPowerupById(string powerupType, string powerupId)
    {
        switch (powerupType)
        {
            case "Plane":
            case "Fast plane":
                return planePowerups.FirstOrDefault(powerup => powerup.powerupId == powerupId);
            case "Gnome":
                return gnomePowerups.FirstOrDefault(powerup => powerup.powerupId == powerupId);
            case "Kite":
                return kitePowerups.FirstOrDefault(powerup => powerup.powerupId == powerupId);
            case "Roe":
                return roePowerups.FirstOrDefault(powerup => powerup.powerupId == powerupId);
        }

        return null;
    }
}
