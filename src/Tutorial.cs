/*
 * Runs a one-step-at-a-time tutorial overlay. Start loads the player's saved tutorial progress,
 * builds a table giving each step a message and a hand-animation kind, and tries the first step
 * one frame later. TryToShow displays a step only when the tutorial is not skipped, no other step
 * is showing, and the step is not already recorded. It then spawns an assistant popup and/or a
 * hand animation and tracks them in a shared list. TryToHide destroys those objects, records and
 * saves the step, and reopens the gate for the next one, while the button helpers lock and gray
 * the interface during early steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.UI;

public class Tutorial : Singleton<Tutorial> {
    #region PRIVATE METHODS

    /// <summary>
    /// Reads Player.Instance and TopBar.Instance, so both singletons must already exist when this
    /// runs.
    /// </summary>
    private void Start() {
        TutorialData = Player.Instance.tutorialData;
        m_ShiftAnimator = TopBar.Instance.shift.GetComponent<Animator>();

        // Each entry holds a step, its message and its hand-animation kind. An empty message means
        // the step shows only a hand animation and no assistant popup, as EnteringNick and
        // BuildButton do. The order does not matter, because TryToShow looks entries up by step.
        m_Data = new List<TutorialMessageData> {
            new TutorialMessageData(TutorialStep.EnteringNick, string.Empty,
                AdditionalAnimationType.SpriteRenderer),
            new TutorialMessageData(TutorialStep.BuildButton, string.Empty, AdditionalAnimationType.Image),
            new TutorialMessageData(TutorialStep.BuildingOfStand1,
                "Brawo! \n Wybudowałeś swoje pierwsze stanowisko. Aktualnie nie ma surowców w magazynie. \n Kliknij w guzik, aby w szybki sposób uzupełnić ten surowiec.",
                AdditionalAnimationType.SpriteRenderer),
            new TutorialMessageData(TutorialStep.RawMaterialAtStand,
                "Aktualnie nie posiadasz pracowników więc musisz radzić sobie sam - klikaj na surowiec, aby przekształcić go w półprodukt.",
                AdditionalAnimationType.SpriteRenderer),
            new TutorialMessageData(TutorialStep.StandFinishedProduction,
                "Brawo! \n Wyprodukowałeś pierwszy podzespół. Zaraz po zjechaniu z linii produkcyjnej zostanie on sprzedany. Na parking będą wjeżdżać tylko w pełni wyprodukowane samochody. \n Kontynuuj budowę podzespołów, aby zarobić na kolejne stanowisko.",
                AdditionalAnimationType.Null),
            new TutorialMessageData(TutorialStep.BuildingOfStand2,
                "Każde stanowisko ma indywidualny surowiec, który jest potrzebny do rozwinięcia półproduktu - pamiętaj, aby nigdy ich nie zabrakło.",
                AdditionalAnimationType.Image),
            new TutorialMessageData(TutorialStep.UpgradeButton,
                "W tym miejscu możesz modernizować swoje budynki.", AdditionalAnimationType.Null),
            new TutorialMessageData(TutorialStep.BuildingOfStand3, "Pora na zatrudnienie pierwszego pracownika.",
                AdditionalAnimationType.Image),
            new TutorialMessageData(TutorialStep.HumanResources,
                "Każdy dzień ma trzy zmiany - każda symbolizowana jest inną ikonką pory dnia. Zwróć uwagę na którą zmianę zatrudniasz pracownika, ponieważ będzie pracował tylko w wyznaczonej dla niego porze. ",
                AdditionalAnimationType.Image),
            new TutorialMessageData(TutorialStep.SelectingWorker,
                "Cecha pracownika oznacza jego mocne strony. Weź je pod uwagę przeglądając listę kandydatów.",
                AdditionalAnimationType.Image),
            new TutorialMessageData(TutorialStep.Shift,
                "Pamiętaj, że podczas zmian na których nie ma przypisanych pracowników linia produkcyjna nie będzie pracowała automatycznie.",
                AdditionalAnimationType.Null),
            new TutorialMessageData(TutorialStep.RepairOfStand,
                "Stanowisko wymaga przeglądu, napraw je sam lub zatrudnij konserwatora w dziale personalnym.",
                AdditionalAnimationType.SpriteRenderer),
            new TutorialMessageData(TutorialStep.WholeProductionLineWasBuilt,
                "Brawo! \n Zbudowałeś całą linię produkcyjną. Spróbuj wyprodukować swój pierwszy samochód. \n Pamiętaj, aby pilnować stan surowców na każdym stanowisku!",
                AdditionalAnimationType.Null),
            new TutorialMessageData(TutorialStep.CarWasProduced,
                "Wyprodukowane auta będą trafiać na parking. Modernizuj go, aby zwiększać jego pojemność.",
                AdditionalAnimationType.Null),
            new TutorialMessageData(TutorialStep.CarParked,
                "Poczekaj chwilę, a na pewno znajdzie się kupiec. Możesz przyśpieszyć sprzedaż klikając tutaj.",
                AdditionalAnimationType.SpriteRenderer),
            new TutorialMessageData(TutorialStep.RawMaterials,
                "Tutaj możesz monitorować stan swoich surowców oraz dokupić je na zapas.",
                AdditionalAnimationType.Null),
            new TutorialMessageData(TutorialStep.TrainingOfWorker,
                "Gdy pracownik nabierze doświadczenia można wysłać go na szkolenie. Pamiętaj, że w czasie jego trwania nie będzie mógł pracować.",
                AdditionalAnimationType.Null),
            new TutorialMessageData(TutorialStep.Company,
                "Dołącz do istniejącej spółki lub zostań prezesem własnej. Spółka to wiele korzyści (bonusy, czat, zadania spółki).",
                AdditionalAnimationType.Null),
            new TutorialMessageData(TutorialStep.Production,
                "Możesz tutaj ulepszyć produkowany samochód lub zlecić badanie nowego modelu. Niektóre z modeli wymagają \"prestiż\" - możesz go zdobyć dobrze rozwijając firmę i sprzedając ją zainteresowanemu kupcowi.",
                AdditionalAnimationType.Null),
            new TutorialMessageData(TutorialStep.Bonuses,
                "Tutaj możesz wydać swoje kryształy. Pamiętaj, że tylko bonusy permanentne zostaną z tobą na stałe - nawet po prestiżu",
                AdditionalAnimationType.Null)
        };

        // The lambda passed as the command runs only if EnteringNick is actually displayed, so the
        // interface buttons are locked only for a new player who has not skipped.
        StartCoroutine(TryToShowFirstTutorialInNextFrame());
    }

    /// <summary>
    /// Only BuildingOfStand3 can be suppressed, and only once HumanResources is already recorded as
    /// shown. Every other step passes.
    /// </summary>
    private bool ShouldShowStep(TutorialStep step) {
        return !(step == TutorialStep.BuildingOfStand3 && TutorialData.shownTutorials.Contains(TutorialStep
            .HumanResources));
    }

    private IEnumerator TryToShowFirstTutorialInNextFrame() {
        yield return null;
        TryToShow(TutorialStep.EnteringNick, () => UpdateButtons(false));
    }

    /// <summary>
    /// Reads the current step after the wait, so the popup shows whichever step is current once the
    /// delay ends.
    /// </summary>
    private IEnumerator ShowAssistant(float delay) {
        yield return new WaitForSeconds(delay);

        GameObject assistant = Instantiate(Resources.Load("Animations/Assistant animation") as GameObject,
            transform);
        GameObject message = assistant.transform.Find("Message").gameObject;
        message.GetComponent<TextMeshProUGUI>().text =
            LocalizationManager.GetTextTranslation(m_CurrentlyShownTutorialStep.message);
        // Clicking either the message or Close hides the step that is current at click time.
        message.AddComponent<Button>().onClick.AddListener(() => TryToHide(m_CurrentlyShownTutorialStep.name));
        assistant.transform.Find("Close").GetComponent<Button>().onClick
            .AddListener(() => TryToHide(m_CurrentlyShownTutorialStep.name));

        m_TutorialObjects.Add(assistant);
    }

    private Animator m_ShiftAnimator;
    private List<TutorialMessageData> m_Data;
    /// <summary>
    /// The shownTutorials and skip values persist through Player.SaveTutorial, so shown steps stay
    /// hidden across sessions.
    /// </summary>
    private TutorialData TutorialData;
    /// <summary>
    /// The gate that allows one step at a time. TryToShow sets it and TryToHide clears it.
    /// ShowStandWorkAnimation also polls it.
    /// </summary>
    private bool m_IsTutorialNow;
    private TutorialMessageData m_CurrentlyShownTutorialStep;

    /// <summary>
    /// Collects every object spawned for the current step, so TryToHide can destroy them together.
    /// </summary>
    private List<GameObject> m_TutorialObjects = new List<GameObject>();
    private readonly Color m_DisabledColor = new Color(0.8f, 0.8f, 0.8f);
    private readonly Color m_EnabledColor = new Color(1, 1, 1);

    #endregion

    #region PUBLIC METHODS
    /// <summary>
    /// Does nothing if the tutorial is skipped, another step is showing, or the step is already
    /// recorded. The delay postpones only the assistant popup, and the hand animation spawns at
    /// once.
    /// </summary>
    public void TryToShow(TutorialStep step, UnityAction command = null, float delay = 0f) {
        if (!TutorialData.skip) {
            if (!m_IsTutorialNow) {
                if (!TutorialData.shownTutorials.Contains(step) && ShouldShowStep(step)) {
                    m_IsTutorialNow = true;
                    skipButton.SetActive(true);

                    m_CurrentlyShownTutorialStep = m_Data.FirstOrDefault(m => m.name == step);

                    if (m_CurrentlyShownTutorialStep.message != string.Empty) {
                        StartCoroutine(ShowAssistant(delay));
                        // Set immediately, even though the popup itself may appear only after the
                        // delay.
                        assistantIsVisible = true;
                    }

                    // Besides the table entry, BuildButton also locks the interface buttons.
                    if (m_CurrentlyShownTutorialStep.name == TutorialStep.BuildButton) {
                        UpdateButtons(false);
                    }

                    GameObject animationObject = null;
                    // SpriteRenderer hands go under the world-space container, Image hands go
                    // under this object's transform, and Null spawns nothing.
                    if (m_CurrentlyShownTutorialStep.additionalAnimationType ==
                        AdditionalAnimationType.SpriteRenderer) {
                        animationObject = Instantiate(
                            Resources.Load("Animations/Tutorial hand sprite renderer") as GameObject,
                            containerForSpriteRendererAnimation.transform);
                    }
                    else if (m_CurrentlyShownTutorialStep.additionalAnimationType == AdditionalAnimationType.Image) {
                        animationObject = Instantiate(
                            Resources.Load("Animations/Tutorial hand image") as GameObject,
                            transform);
                    }

                    if (animationObject != null) {
                        // The state name is the enum name plus " Tutorial hand", for example
                        // "CarParked Tutorial hand". The hand prefab's animator must contain a
                        // state with that name.
                        animationObject.GetComponent<Animator>()
                            .Play(m_CurrentlyShownTutorialStep.name + " Tutorial hand");
                        m_TutorialObjects.Add(animationObject);
                    }

                    if (command != null) {
                        command();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Callers must run this through StartCoroutine. It waits 0.5 s and then tries the step with no
    /// command and no popup delay.
    /// </summary>
    public IEnumerator TryToShowWithDelay(TutorialStep step) {
        float delay = 0.5f;
        yield return new WaitForSeconds(delay);
        TryToShow(step, null, 0f);
    }

    /// <summary>
    /// Acts only when the step matches the one currently shown, so a call for any other step is
    /// ignored.
    /// </summary>
    public void TryToHide(TutorialStep step) {
        if (m_CurrentlyShownTutorialStep != null && m_CurrentlyShownTutorialStep.name == step) {
            for (int i = 0; i < m_TutorialObjects.Count; i++) {
                Destroy(m_TutorialObjects[i]);
            }
            m_TutorialObjects.Clear();

            m_IsTutorialNow = false;
            skipButton.SetActive(false);

            // Recording and saving here means the step will never pass TryToShow again.
            TutorialData.shownTutorials.Add(step);
            Player.Instance.SaveTutorial(this.TutorialData);

            assistantIsVisible = false;

            // The Shift pulse is turned on elsewhere through StartOrStopShiftAnimation(true) and
            // stopped when that step closes.
            if (step == TutorialStep.Shift) {
                StartOrStopShiftAnimation(false);
            }
        }
    }

    /// <summary>
    /// Has no effect once the tutorial is skipped, so buttons stay usable after Skip. EnableButton,
    /// by contrast, always applies.
    /// </summary>
    public void DisableButton(Button button, bool image) {
        if (!TutorialData.skip) {
            button.interactable = false;
            if (image) button.GetComponent<Image>().color = m_DisabledColor;
        }
    }

    public void EnableButton(Button button, bool image) {
        button.interactable = true;
        if (image) button.GetComponent<Image>().color = m_EnabledColor;
    }

    /// <summary>
    /// Only the first (buttons minus images) buttons get their own Image tinted. For example, with
    /// 5 buttons and 2 images, buttons 1 to 3 are tinted and buttons 4 and 5 only change
    /// interactable.
    /// </summary>
    public void UpdateButtons(bool enabled) {
        int i = 0;
        foreach (Button button in disabledButtons) {
            i++;
            if (enabled) EnableButton(button, i <= disabledButtons.Count - disabledButtonImages.Count);
            else DisableButton(button, i <= disabledButtons.Count - disabledButtonImages.Count);
        }

        // These images are tinted directly, apart from any button.
        foreach (Image image in disabledButtonImages) {
            image.color = (enabled == true) ? m_EnabledColor : m_DisabledColor;
        }
    }

    /// <summary>
    /// Setting skip before hiding means every later TryToShow returns at once. UpdateButtons(true)
    /// then unlocks everything that the early steps locked.
    /// </summary>
    public void Skip() {
        TutorialData.skip = true;
        Player.Instance.SaveTutorial(TutorialData);

        TryToHide(m_CurrentlyShownTutorialStep.name);
        UpdateButtons(true);
    }

    /// <summary>
    /// Drives the "Pulse" bool on the shift icon's animator in the top bar.
    /// </summary>
    public void StartOrStopShiftAnimation(bool bStart) {
        string parameter = "Pulse";
        m_ShiftAnimator.SetBool(parameter, bStart);
    }

    /// <summary>
    /// Waits half of 1.925 s (about 0.96 s), then restarts the stand's progress bar every 1.925 s.
    /// The flag is checked only after each wait, so the loop ends on the first check after
    /// TryToHide clears it.
    /// </summary>
    public IEnumerator ShowStandWorkAnimation(StandAppearance stand) {
        float animationTime = 1.925f;
        float halfTime = animationTime / 2f;
        yield return new WaitForSeconds(halfTime);

        while (m_IsTutorialNow) {
            stand.progressbar.StartAnimation();
            yield return new WaitForSeconds(animationTime);
        }
    }

    /// <summary>
    /// Adding the flash to the shared list ties its lifetime to the current step, so the next
    /// TryToHide destroys it.
    /// </summary>
    public void ShowParkingFlashAnimation() {
        GameObject animationObject = Instantiate(Resources.Load("Animations/Parking flash") as GameObject,
            containerForSpriteRendererAnimation.transform);

        m_TutorialObjects.Add(animationObject);
    }
    #endregion

    #region PUBLIC FIELDS
    /// <summary>
    /// Parent for the sprite-renderer hand and the parking flash.
    /// </summary>
    public GameObject containerForSpriteRendererAnimation;
    /// <summary>
    /// Buttons that UpdateButtons locks and unlocks. Its tint rule depends on how this count
    /// compares with disabledButtonImages.
    /// </summary>
    public List<Button> disabledButtons;
    public List<Image> disabledButtonImages;
    /// <summary>
    /// Shown while a step is displayed and hidden again by TryToHide.
    /// </summary>
    public GameObject skipButton;

    /// <summary>
    /// True from TryToShow, for steps that have a message, until TryToHide clears it.
    /// </summary>
    [HideInInspector] public bool assistantIsVisible;

    #endregion
}
