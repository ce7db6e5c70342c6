/*
 * Drives the on-screen look of one stand from its Stand data. VisualizeState maps the stand's
 * state to which buttons, graphics and lamp effects are shown. UpdateAppearance picks the sprite
 * and lamp spot for the current level. While building or upgrading, the UpdateBuildingUI or
 * UpdateUpgradingUI coroutine creates a timer panel with a crystal skip button and an ad button.
 * It then refreshes the remaining time, skip price and three-phase animation on each tick. Start
 * assigns the Animator, which the lamp logic needs, and defers the first state and appearance
 * refresh by one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class StandAppearance : MonoBehaviour
{
    public SpriteRenderer buildingAppearance;
    public GameObject createStandButton;
    public GameObject upgradeButton;
    public GameObject workButton;
    public GameObject timer;
    public GameObject graphics;
    public GameObject repairButton;
    public StandAndStorehouseProgressbar progressbar;
    public Stand stand;
    public GameObject buildingAndUpgradingContainer;
    public QuickButtons quickButtons;
    public GameObject lamp;
    public List<GameObject> lampPositions;
    public WorkerAnimation workerAnimation;

    /// <summary>
    /// Created by InstantiateTimer and removed by DestroyTimerContainer.
    /// </summary>
    [HideInInspector] public GameObject timerContainer;
    /// <summary>
    /// Set only for the Building and Upgrading states; the UI coroutines wait until its Animator
    /// exists.
    /// </summary>
    [HideInInspector] public GameObject buildingAndUpgradingAnimationContainer;

    private Text _timeLeft;
    private Animator _animator;
    private Animator _buildingAndUpgradingAnimator;
    /// <summary>
    /// Tick interval in seconds for the timer coroutines and the pay button's interactable check.
    /// The coroutines' first wait is half of it.
    /// </summary>
    private float _animationSpeed = 1f;
    private TMPro.TextMeshProUGUI _skipButtonText;

    public void ShowProgressbar()
    {
        progressbar.gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets the sprites and value before hiding, so the bar starts empty the next time
    /// ShowProgressbar is called.
    /// </summary>
    public void HideProgressbar()
    {
        progressbar.NormalSprites();
        progressbar.SetValue(0f);
        progressbar.gameObject.SetActive(false);
    }

    public void InstantiateBuildingAndUpgradingAnimation()
    {
        buildingAndUpgradingAnimationContainer =
            Instantiate(Resources.Load("Animations/Building and upgrading stand animator") as GameObject, buildingAndUpgradingContainer.transform);
        _buildingAndUpgradingAnimator = buildingAndUpgradingAnimationContainer.GetComponent<Animator>();
    }

    /// <summary>
    /// Quick buttons show only when the stand has no materials; any other state hides them.
    /// </summary>
    public void UpdateQuickButtons()
    {
        if (stand.state == StandState.NoMaterials)
            ShowQuickButtons();
        else
            HideQuickButtons();
    }

    public void ShowQuickButtons()
    {
        quickButtons.Show();
    }

    public void HideQuickButtons()
    {
        quickButtons.Hide();
    }

    private void HiddenOrBuildingState()
    {
        createStandButton.SetActive(false);
        upgradeButton.SetActive(false);
        workButton.SetActive(false);
        graphics.SetActive(false);
    }

    private void ReadyProductionOrNoMaterialsState()
    {
        createStandButton.SetActive(false);
        upgradeButton.SetActive(true);
        workButton.SetActive(true);
        graphics.SetActive(true);
    }

    /// <summary>
    /// The switch has no Broken case, so a broken stand keeps its current buttons and graphics. The
    /// lamp and repair button below still update. Building and Upgrading create a fresh animation
    /// object each time this runs with those states.
    /// </summary>
    public void VisualizeState(bool updateQuickBubbles = true)
    {
        StandState state = stand.state;

        switch (state)
        {
            case StandState.Hidden:
                HiddenOrBuildingState();
                break;
            case StandState.Available:
                createStandButton.SetActive(true);
                upgradeButton.SetActive(false);
                workButton.SetActive(false);
                graphics.SetActive(false);
                break;
            case StandState.Building:
                HiddenOrBuildingState();
                InstantiateBuildingAndUpgradingAnimation();
                break;
            case StandState.Upgrading:
                HiddenOrBuildingState();
                InstantiateBuildingAndUpgradingAnimation();
                break;
            case StandState.Ready:
                ReadyProductionOrNoMaterialsState();
                break;
            case StandState.Production:
                ReadyProductionOrNoMaterialsState();
                break;
            case StandState.NoMaterials:
                ReadyProductionOrNoMaterialsState();
                break;
        }

        // Callers can pass false to leave the quick buttons as they are.
        if (updateQuickBubbles)
            UpdateQuickButtons();

        // UpdateLamp uses _animator, so this method must not run before Start has assigned it.
        UpdateLamp();

        SetRepairButtonActive();
    }

    private void InstantiateTimer()
    {
        timerContainer = Instantiate(Resources.Load("Build or upgrade timer") as GameObject, timer.transform);

        TMPro.TextMeshProUGUI title = timerContainer.transform.Find("Frame/In progress").GetComponent<TMPro.TextMeshProUGUI>();
        // If neither flag is set, the title keeps whatever text the prefab has.
        if (stand.buildingInProgress)
            title.text = I2.Loc.LocalizationManager.GetTextTranslation("Trwa budowa:");
        else if (stand.upgradingInProgress)
            title.text = I2.Loc.LocalizationManager.GetTextTranslation("Trwa modernizacja:");
        _timeLeft = timerContainer.transform.Find("Frame/Time").GetComponent<Text>();

        Button skipButton = timerContainer.transform.Find("Skip currency button").GetComponent<Button>();
        skipButton.onClick.AddListener(SkipUpgradeTimeEvent);

        _skipButtonText = skipButton.transform.Find("Skip").GetComponent<TMPro.TextMeshProUGUI>();

        // A build is capped at 3 crystals. An upgrade asks the price table for the level being
        // reached (level + 1).
        stand.skipCrystalsMaxPrice = stand.buildingInProgress ? 3 : Singleton<UpgradeTimeAndPrice>.Instance.AmountOfCrystalsToSkipUpgradeOfStand(stand.level + 1);

        // The pay button must exist before SetSkipCrystalsButtonText, which writes its price.
        stand.payButton = skipButton.gameObject.AddComponent<PayButton>();
        SetSkipCrystalsButtonText(0f);
        StartCoroutine(stand.payButton.UpdateSetInteractable(PayButtonType.Crystals, _animationSpeed));

        timerContainer.transform.Find("Reduce by 45% button").GetComponent<Button>().onClick.AddListener(ShowAdAndReduceUpgradingTimeEvent);
    }

    public IEnumerator UpdateUpgradingUI()
    {
        InstantiateTimer();
        UpdateUpgradingTimeLeft();

        // Each loop reads the stand's progress counters, which this class never advances. The loop
        // ends once the time passed reaches the full time.
        yield return new WaitForSeconds(_animationSpeed / 2);

        // Waits frame by frame until VisualizeState has created the building or upgrading
        // animator, since the animation update needs it.
        while (_buildingAndUpgradingAnimator == null)
            yield return null;

        while (stand.upgradingTimePassed < stand.upgradingTimeInSeconds)
        {
            UpdateUpgradingTimeLeft();
            SetSkipCrystalsButtonText(stand.upgradingTimePassed / stand.upgradingTimeInSeconds);

            UpdateBuildingAndUpgradingAnimation(stand.upgradingTimePassed, stand.upgradingTimeInSeconds);

            yield return new WaitForSeconds(_animationSpeed);
        }
    }

    public IEnumerator UpdateBuildingUI()
    {
        InstantiateTimer();
        UpdateBuildingTimeLeft();

        yield return new WaitForSeconds(_animationSpeed / 2);

        while (_buildingAndUpgradingAnimator == null)
            yield return null;

        while (stand.buildingTimePassed < stand.finalBuildingTimeInSeconds)
        {
            UpdateBuildingTimeLeft();
            SetSkipCrystalsButtonText(stand.buildingTimePassed / stand.finalBuildingTimeInSeconds);

            UpdateBuildingAndUpgradingAnimation(stand.buildingTimePassed, stand.finalBuildingTimeInSeconds);

            yield return new WaitForSeconds(_animationSpeed);
        }
    }

    public IEnumerator PlayPerfectSubassemblyAnimation()
    {
        string parameter = "perfect subassembly";

        _animator.SetBool(parameter, true);

        // The flag stays true for a tenth of a second, so the Animator can pick it up before it is
        // cleared.
        yield return new WaitForSeconds(0.1f);

        _animator.SetBool(parameter, false);
    }

    public IEnumerator DestroyTimerContainer()
    {
        if (timerContainer == null)
            yield return null;

        Destroy(timerContainer);
    }

    public void UpdateBuildingTimeLeft()
    {
        float t = stand.finalBuildingTimeInSeconds - stand.buildingTimePassed;
        _timeLeft.text = DisplayedLeftTime.WithoutSquareBrackets(t);
    }

    /// <summary>
    /// The duration is split into three equal phases, and the Animator receives a 1-based number.
    /// For example, with 90 s in total and 40 s passed, 40 / 30 = 1.33 floors to 1, so "phase"
    /// becomes 2.
    /// </summary>
    public void UpdateBuildingAndUpgradingAnimation(float timePassed, float fullTime)
    {
        int phasesCount = 3;

        int phase = (int)Mathf.Floor(timePassed / (fullTime / phasesCount));

        _buildingAndUpgradingAnimator.SetInteger("phase", phase + 1);
    }

    public void UpdateUpgradingTimeLeft()
    {
        float t = stand.upgradingTimeInSeconds - stand.upgradingTimePassed;
        _timeLeft.text = DisplayedLeftTime.WithoutSquareBrackets(t);
    }

    public void UpdateAppearance()
    {
        // Sprites are indexed by level within the stand's numbered sheet. At max level the sprite
        // is left unchanged.
        if (this.stand.level < this.stand.maxLevel)
            buildingAppearance.sprite = Resources.LoadAll<Sprite>("Sprites/Stands/stand " + this.stand.number.ToString())[this.stand.level];

        SetLampPosition();
    }

    private void SetLampPosition()
    {
        int offset = 5;

        // Integer division changes the lamp slot every five levels. Levels 0–3 give (level+1)/5 =
        // 0, levels 4–8 give 1, and level 9 gives 2.
        lamp.transform.position = lampPositions[(stand.level + 1) / offset].transform.position;
    }

    private void UpdateLamp()
    {
        // The lamp is visible in Ready, Production, NoMaterials and Broken. It is hidden while
        // unbuilt, hidden, building or upgrading.
        lamp.SetActive(stand.state != StandState.Available && stand.state != StandState.Hidden && stand.state != StandState.Building
            && stand.state != StandState.Upgrading);

        // All four flags are cleared first so that at most one effect is active. The order below
        // sets priority: Production/Ready outranks Broken, Broken outranks the maintenance
        // warning, and that outranks NoMaterials.
        _animator.SetBool("green pulse", false);
        _animator.SetBool("green yellow flash", false);
        _animator.SetBool("red pulse", false);
        _animator.SetBool("red flash", false);

        if (stand.state == StandState.Production || stand.state == StandState.Ready)
            _animator.SetBool("green pulse", true);
        else if (stand.state == StandState.Broken)
            _animator.SetBool("red flash", true);
        else if (stand.StandWillSoonRequireMaintenance())
            _animator.SetBool("green yellow flash", true);
        else if (stand.state == StandState.NoMaterials)
            _animator.SetBool("red pulse", true);
    }

    private void SetSkipCrystalsButtonText(float progressBarValue)
    {
        // The price shrinks with progress and is rounded up, then clamped to between 1 and the
        // maximum. With a maximum of 3 and progress 0.5, ceil(1.5) = 2. Any unfinished progress,
        // however close to 1, still costs at least 1.
        stand.payButton.price = System.Convert.ToUInt64(Mathf.Clamp(Mathf.CeilToInt((1f - progressBarValue) * stand.skipCrystalsMaxPrice), 1, stand.skipCrystalsMaxPrice));

        _skipButtonText.text = I2.Loc.LocalizationManager.GetTextTranslation("Pomiń") + " " + stand.payButton.price.ToString() + " " + Sprites.crystalsSprite;
    }

    public void SetRepairButtonActive()
    {
        bool requiresMaintenance = stand.StandWillSoonRequireMaintenance();
        repairButton.SetActive(requiresMaintenance);

        // The repair tutorial is only attempted when maintenance is due and the production
        // controller allows tutorials.
        if (requiresMaintenance && Singleton<ProductionController>.Instance.canShowTutorial)
            Singleton<Tutorial>.Instance.TryToShow(TutorialStep.RepairOfStand, null, 0f);
    }
    
    private void SkipUpgradeTimeEvent()
    {
        stand.SkipUpgradeTime();
    }

    private void ShowAdAndReduceUpgradingTimeEvent()
    {
        // The time reduction is applied right after ShowAd is called, within the same call.
        Singleton<Ads>.Instance.ShowAd();
        stand.ReduceUpgradeTime();
    }

    // Use this for initialization
    void Start()
    {
        _animator = GetComponent<Animator>();
        StartCoroutine(VisualizeStateAndUpdateAppearanceInNextFrame());
    }

    /// <summary>
    /// Waits one frame, then shows the stand's state and sprite.
    /// </summary>
    private IEnumerator VisualizeStateAndUpdateAppearanceInNextFrame()
    {
        yield return null;
        VisualizeState();
        UpdateAppearance();
    }
}
