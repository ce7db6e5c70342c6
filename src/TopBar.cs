/// <summary>
/// Shows the player's money, crystals, fans and prestige in the top bar, reading the current values
/// from the Player singleton, and shows the production shift as a sun, a clouded sun or a moon
/// icon. UpdateTopBar refreshes all four counters and runs once from Start. Other code calls the
/// single Update methods when a value changes. When the shift changes after the icon is already
/// visible, a copy of the old icon fades out over 1.5 seconds as the new one fades in, and the
/// shift tutorial step is offered.
/// </summary>
public class TopBar : Singleton<TopBar> {
    public TMPro.TextMeshProUGUI money;
    public TMPro.TextMeshProUGUI crystals;
    public TMPro.TextMeshProUGUI fans;
    public TMPro.TextMeshProUGUI prestige;
    public UnityEngine.UI.Image shift;
    public UnityEngine.UI.Text date;
    public UnityEngine.Sprite sun;
    public UnityEngine.Sprite sunWithCloud;
    public UnityEngine.Sprite moon;
    /// <summary>
    /// A clone of the old shift icon that exists only during the cross-fade. It is destroyed when
    /// the tween completes.
    /// </summary>
    private UnityEngine.UI.Image previousShift;
    private static UnityEngine.Events.UnityAction shiftTutorialCallback;
    private void ChangeShiftAnimation() {
        previousShift = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(shift.gameObject, shift.transform.parent).GetComponent<UnityEngine.UI.Image>();
        // iTween calls UpdateShiftSprites and DestroyShiftSprite by their string names, so
        // renaming either method breaks the fade without a compile error.
        iTween.ValueTo(base.gameObject, iTween.Hash(new object[]{"from", 0f, "to", 1f, "time", 1.5f, "onupdate", "UpdateShiftSprites", "oncomplete", "DestroyShiftSprite"}));
    }
    private void Start() {
        UpdateTopBar();
    }
    public TopBar() {
    }
    private void DestroyShiftSprite() {
        UnityEngine.Object.Destroy(previousShift.gameObject);
    }
    public void UpdateFans() {
        fans.text = Sprites.fansSprite + " " + DisplayedAmount.GetDisplayedAmount(Singleton<Player>.Instance.fans);
    }
    private static void StartShiftAnimationTutorial() {
        Singleton<Tutorial>.Instance.StartOrStopShiftAnimation(true);
    }
    public void UpdateCrystals() {
        crystals.text = Sprites.crystalsSprite + " " + DisplayedAmount.GetDisplayedAmount(Singleton<Player>.Instance.crystals);
    }
    public void UpdateTopBar() {
        UpdateMoney();
        UpdateCrystals();
        UpdateFans();
        UpdatePrestige();
    }
    public void UpdateShift() {
        // The first call only makes the icon visible, with no animation. Later calls animate the
        // change.
        if (!shift.enabled) {
            shift.enabled = true;
        } else {
            ChangeShiftAnimation();
            shift.color = new UnityEngine.Color(1f, 1f, 1f, 0f);
            Tutorial tutorial = Singleton<Tutorial>.Instance;
            // The delegate is cached in a static field, so the same instance is passed to
            // TryToShow on every call.
            if (shiftTutorialCallback == null) {
                shiftTutorialCallback = new UnityEngine.Events.UnityAction(StartShiftAnimationTutorial);
            }
            tutorial.TryToShow(TutorialStep.Shift, shiftTutorialCallback, 0f);
        }
        // Shift 0 shows the sun, 1 shows the sun with a cloud, and any other value shows the moon.
        if (Singleton<ProductionController>.Instance.shift == 0) {
            shift.sprite = sun;
        } else if (Singleton<ProductionController>.Instance.shift == 1) {
            shift.sprite = sunWithCloud;
        } else {
            shift.sprite = moon;
        }
    }
    public void UpdateDateTime(System.DateTime dateTime) {
        // Minutes are padded to two digits but hours are not, so 9:05 appears as "9:05".
        date.text = dateTime.Hour.ToString() + ":" + dateTime.Minute.ToString().PadLeft(2, '0') + "\n" + dateTime.ToShortDateString();
    }
    public void UpdatePrestige() {
        prestige.text = I2.Loc.LocalizationManager.GetTextTranslation("Prestiż") + ": " + Singleton<Player>.Instance.GetPrestige().ToString();
    }
    private void UpdateShiftSprites(float value) {
        shift.color = new UnityEngine.Color(1f, 1f, 1f, value);
        previousShift.color = new UnityEngine.Color(1f, 1f, 1f, 1f - value);
    }
    public void UpdateMoney() {
        // The minus sign comes from a separate flag and is placed before the formatted amount.
        money.text = Sprites.moneySprite + " " + (Singleton<Player>.Instance.hasNegativeAmountOfMoney ? "-" : string.Empty) + DisplayedAmount.GetDisplayedAmount(Singleton<Player>.Instance.money);
    }
}
