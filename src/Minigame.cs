/*
 * Runs a timed spot-the-odd-one-out minigame inside a panel: the player must click the one image
 * whose sprite differs from all the others before a 30-second countdown ends. StartMinigame opens
 * the panel, binds its UI elements, starts the UpdateMinigame coroutine and deals the first round
 * through TryToSelectNewImages. A correct click scores points times the current multiplier, shows
 * every image as SoughtImage and starts ShufflingAnimation; when the image moves finish, the next
 * round is dealt. When time runs out, a result panel shows the score and the points are passed to
 * CompanyTasks, whose error callbacks close the minigame panels.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Minigame : Singleton<Minigame>
{
    private TextMeshProUGUI TimeLeftText;
    private List<Image> Images = new List<Image>();
    private List<Vector3> StartImagesPositions = new List<Vector3>();
    private List<Sprite> AllAvailableSprites = new List<Sprite>();
    private List<int> RandomAvailableSpritesIndexes = new List<int>();
    private Animator TimeLeftAnimator;
    private TextMeshProUGUI MultiplierText;
    private Slider MultiplierSlider;
    private Animator MultiplierTextAnimator;
    private TextMeshProUGUI PointsText;
    /// <summary>
    /// Greys out an image after a wrong click; ShowHiddenSprites sets the colour back to white.
    /// </summary>
    private readonly Color InvisibleImageColor = new Color(0.7f, 0.7f, 0.7f);
    private const float MultiplierValue = 0.75f;
    private const float ImagesRotationSpeedMultiplier = 1.1f;
    private const int PointsForSearchedImage = 3;
    private int Points;
    private const float TotalCountdownTime = 30f;
    private float LeftCountdownTime;
    private const float LastSecondsOfCountdown = 5f;
    private bool OnLastSecondsOfCountdown;
    /// <summary>
    /// Fractional score multiplier kept between 0 and MultiplierLimit; the shown multiplier is its
    /// integer part plus one, so 1x to 4x.
    /// </summary>
    private float CurrentMultiplier = 1f;
    /// <summary>
    /// Decay divisor: the multiplier falls by deltaTime / 5 per frame, which is 0.2 per second.
    /// </summary>
    private float DivisionConstantForMultiplier = 5f;
    private Sprite SoughtImage;
    private int SpritesIndex;
    /// <summary>
    /// Guards TryToSelectNewImages so that, of the several shuffle coroutines that each call it on
    /// finishing, only the first one deals a new round.
    /// </summary>
    private bool NewImagesWereSelected;
    private int MultiplierLimit = 3;
    private int PreviousMultiplier = 1;
    private const string PulseAnimatorParameter = "Pulse";
    private const string PulseNotLoopAnimatorParameter = "Pulse not loop";

    /// <summary>
    /// Sprites are treated as consecutive pairs: pair 3 uses entry 6 as the plain sprite and entry
    /// 7 as the searched one.
    /// </summary>
    private Sprite GetSprite(int index, bool searchedSprite)
    {
        return AllAvailableSprites[index * 2 + (searchedSprite ? 1 : 0)];
    }

    private void OnSoughtImageWasClicked()
    {
        NewImagesWereSelected = false;
        // Example: CurrentMultiplier 1.8 gives multiplier 2, so 3 * 2 = 6 points, and the float
        // then rises to 2.55.
        Points += PointsForSearchedImage * GetMultiplier();
        CurrentMultiplier += MultiplierValue;
        if (CurrentMultiplier > MultiplierLimit)
        {
            CurrentMultiplier = MultiplierLimit;
        }

        ShowHiddenSprites();
        ShufflingAnimation();
        DisableButtons();
        Singleton<Sounds>.Instance.PlaySound(SoundName.ButtonPressed);
    }

    private void OnNotSoughtImageWasClicked()
    {
        // Any wrong click drops the multiplier back to 1x.
        CurrentMultiplier = 0f;
        Singleton<Sounds>.Instance.PlaySound(SoundName.CompanyTaskError);
    }

    private int GetMultiplier()
    {
        // Also called every frame by UpdateUI, so the pulse starts whenever the integer step
        // changes, whether through a click or through decay.
        int newMultiplierValue = (int)Math.Truncate(CurrentMultiplier) + 1;
        if (newMultiplierValue != PreviousMultiplier)
        {
            StartCoroutine(MultiplierPulseAnimation());
        }

        PreviousMultiplier = newMultiplierValue;
        return newMultiplierValue;
    }

    private IEnumerator UpdateMinigame()
    {
        // Runs once per frame until the time goes below zero; the final-seconds effects are
        // triggered only once per game through OnLastSecondsOfCountdown.
        while (LeftCountdownTime >= 0f)
        {
            LeftCountdownTime -= Time.deltaTime;

            CurrentMultiplier -= Time.deltaTime / DivisionConstantForMultiplier;
            if (CurrentMultiplier < 0)
            {
                CurrentMultiplier = 0;
            }

            if (LeftCountdownTime <= LastSecondsOfCountdown && !OnLastSecondsOfCountdown)
            {
                OnLastSecondsOfCountdown = true;
                StartCoroutine(OnLastPartOfCountdown());
            }
            
            UpdateUI();

            yield return null;
        }

        ShowResultPanel();

        // Reports the score: the first callback does nothing; the other two close all minigame
        // panels and then show the no-connection panel or the server-problem panel.
        Singleton<CompanyTasks>.Instance.OnTaskEnded(Points, () => { }, () =>
        {
            OnNoInternetConnectionAndOnServerError();
            Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
        }, () =>
        {
            OnNoInternetConnectionAndOnServerError();
            Singleton<ProblemWithServer>.Instance.TryToShowPanel();
        });
        Singleton<Sounds>.Instance.PlaySound(SoundName.CompanyTaskTimeIsOut);
        TimeLeftAnimator.SetBool(PulseAnimatorParameter, false);
    }

    private void UpdateUI()
    {
        // Rounds the remaining time up for display, e.g. 4.3 becomes "5s"; negative time shows
        // "0s".
        TimeLeftText.text = LeftCountdownTime >= 0f ? (Convert.ToInt32(Math.Truncate(LeftCountdownTime)) + 1).ToString() + "s" : "0s";
        MultiplierText.text = LocalizationManager.GetTextTranslation("Mnożnik") + " " + GetMultiplier().ToString() + "x";
        // The slider shows the fractional progress towards the next step, e.g. 2.55 gives 0.55.
        MultiplierSlider.value = CurrentMultiplier - (float)Math.Truncate(CurrentMultiplier);
        PointsText.text = LocalizationManager.GetTextTranslation("Punkty") + ":\n" + Points.ToString();
    }

    private void ShowResultPanel()
    {
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.SmallRectangular, Panel.MinigameResult, false, null,
            panel => InformationInResultPanel(panel), null, null, null, OnCloseResultPanel, false, false);
    }

    private void ShufflingAnimation()
    {
        System.Random random = new System.Random();
        // A random permutation of slot indexes, so each image moves to the starting position of
        // another slot; the order of the Images list itself does not change.
        List<int> randomIndexes = Enumerable.Range(0, Images.Count).OrderBy(x => random.Next()).ToList();
        for (int i = 0; i < Images.Count; i++)
        {
            StartCoroutine(MoveAndRotateImage(Images[i].GetComponent<RectTransform>(), StartImagesPositions[randomIndexes[i]], TryToSelectNewImages));
        }
    }

    private IEnumerator OnLastPartOfCountdown()
    {
        yield return null;
        TimeLeftAnimator.SetBool(PulseAnimatorParameter, true);
        TimeLeftText.color = Color.red;
        Singleton<Sounds>.Instance.PlaySound(SoundName.LastSecondsOfCompanyTask);
    }

    private IEnumerator MultiplierPulseAnimation()
    {
        // Turns the parameter off and waits a frame, resets the text scale, and then turns it back
        // on after another frame.
        MultiplierTextAnimator.SetBool(PulseNotLoopAnimatorParameter, false);
        yield return null;
        MultiplierTextAnimator.transform.localScale = new Vector3(1f, 1f, 1f);
        yield return null;
        MultiplierTextAnimator.SetBool(PulseNotLoopAnimatorParameter, true);
    }

    /// <summary>
    /// The panel callback resets the score and multiplier, binds the UI, starts the countdown
    /// coroutine and deals the first round; the close callback clears the per-panel lists.
    /// </summary>
    public void StartMinigame()
    {
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.Large, Panel.Minigame, false, null,
            panel =>
            {
                Singleton<Achievements>.Instance.AddAmountToAchievement(1, AchievementType.CompanyTask);

                CurrentMultiplier = 1f;
                Points = 0;
                InformationInPanel(panel);
                LeftCountdownTime = TotalCountdownTime;
                StartCoroutine(UpdateMinigame());
                OnLastSecondsOfCountdown = false;
                NewImagesWereSelected = false;
                TryToSelectNewImages();
            }, null, null, null, OnCloseMinigamePanel, false, true);
    }

    private void OnCloseMinigamePanel()
    {
        // InformationInPanel appends to these lists, so without clearing them a reopened panel
        // would hold the old images as well as the new ones.
        Images.Clear();
        StartImagesPositions.Clear();
    }

    public void InformationInPanel(GameObject panel)
    {
        TimeLeftText = panel.transform.Find("Time left").GetComponent<TextMeshProUGUI>();
        TimeLeftAnimator = TimeLeftText.GetComponent<Animator>();
        MultiplierText = panel.transform.Find("Multiplier text").GetComponent<TextMeshProUGUI>();
        MultiplierTextAnimator = MultiplierText.GetComponent<Animator>();
        MultiplierSlider = panel.transform.Find("Multiplier slider").GetComponent<Slider>();
        PointsText = panel.transform.Find("Points").GetComponent<TextMeshProUGUI>();
        foreach (Transform imageHolder in panel.transform.Find("Images container"))
        {
            Images.Add(imageHolder.GetComponent<Image>());
            StartImagesPositions.Add(imageHolder.localPosition);
        }

        // The first image's sprite from the panel layout is the common sprite shown between
        // rounds; it is removed from the pool so it is never dealt as a pair.
        SoughtImage = Images[0].sprite;
        // Reloaded on each start; the remaining sprites are indexed in pairs by GetSprite.
        AllAvailableSprites = Resources.LoadAll<Sprite>("Sprites/Minigame images").ToList();
        AllAvailableSprites.Remove(SoughtImage);
    }

    private void ShowHiddenSprites()
    {
        foreach (var image in Images)
        {
            image.color = Color.white;
            image.sprite = SoughtImage;
        }
    }
    
    private void InformationInResultPanel(GameObject panel)
    {
        panel.transform.Find("Information").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Koniec czasu.\nTwój wynik to:") + " " + Points.ToString();
        panel.transform.Find("Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.MinigameResult);
        });
    }

    private void DisableButtons()
    {
        foreach(var image in Images)
        {
            image.GetComponent<Button>().interactable = false;
        }
    }

    private void TryToSelectNewImages()
    {
        if (!NewImagesWereSelected)
        {
            NewImagesWereSelected = true;
            // Draws pair indexes from a shuffled bag and refills it only when it is empty, so each
            // pair is used once before any repeats; the bag is kept across games.
            if (RandomAvailableSpritesIndexes.Count == 0)
            {
                System.Random random = new System.Random();
                // An odd leftover sprite is ignored because of the integer division: 9 sprites
                // give pairs 0 to 3.
                RandomAvailableSpritesIndexes = Enumerable.Range(0, AllAvailableSprites.Count / 2).OrderBy(x => random.Next()).ToList();
            }

            SpritesIndex = RandomAvailableSpritesIndexes.Last();
            RandomAvailableSpritesIndexes.RemoveAt(RandomAvailableSpritesIndexes.Count - 1);
            int randomlySelectedIndex = UnityEngine.Random.Range(0, Images.Count);
            Sprite randomSoughtSprite = GetSprite(SpritesIndex, true);
            Sprite randomSprite = GetSprite(SpritesIndex, false);
            // Decides whether the odd image is the searched variant or the plain one, so the
            // player cannot simply learn which variant to click.
            bool soughtIsFirst = UnityEngine.Random.Range(0, 2) == 1;
            for (int i = 0; i < Images.Count; i++)
            {
                bool neededImage = randomlySelectedIndex == i;
                // The chosen slot gets one variant and every other slot gets the opposite variant,
                // so exactly one image differs.
                Images[i].sprite = neededImage ? soughtIsFirst ? randomSoughtSprite : randomSprite : soughtIsFirst ? randomSprite : randomSoughtSprite;
                Button button = Images[i].GetComponent<Button>();
                button.interactable = true;
                // Clears the previous round's listener so that a click runs only this round's
                // handler.
                button.onClick.RemoveAllListeners();
                // neededImage and button are declared inside the loop, so each listener captures
                // its own slot's values.
                button.onClick.AddListener(() =>
                {
                    if (neededImage)
                    {
                        OnSoughtImageWasClicked();
                    }
                    else
                    {
                        OnNotSoughtImageWasClicked();
                        button.interactable = false;
                        // Looks the image up by sibling index, which matches its list index
                        // because InformationInPanel filled Images in child order.
                        Images[button.transform.GetSiblingIndex()].color = InvisibleImageColor;
                    }
                });
            }
        }
    }

    public IEnumerator MoveAndRotateImage(RectTransform imageHolder, Vector2 endPosition, UnityAction action)
    {
        Vector2 startPosition = imageHolder.localPosition;
        float timeElapsed = 0;
        float rotationSpeed;

        // Progress grows by 1.1 * deltaTime per frame, so a move lasts about 0.91 s, and the
        // rotation of 360 degrees per unit of progress makes about one full turn.
        while (timeElapsed < 1)
        {
            rotationSpeed = ImagesRotationSpeedMultiplier * Time.deltaTime;
            timeElapsed += rotationSpeed;
            imageHolder.localPosition = Vector3.Lerp(startPosition, endPosition, timeElapsed);
            imageHolder.Rotate(new Vector3(0, 0, 360 * rotationSpeed));
            yield return null;
        }

        // Snaps to the exact end position and resets the rotation, because the last frame can
        // overshoot past a progress of 1.
        imageHolder.localPosition = endPosition;
        imageHolder.localEulerAngles = Vector3.zero;
        if(action != null)
        {
            action();
        }
    }

    private void OnCloseResultPanel()
    {
        // Closing the result panel also closes the game panel and returns to the company tasks
        // tab.
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Minigame);
        Singleton<CompanyTasks>.Instance.ShowTab();
    }

    private void OnNoInternetConnectionAndOnServerError()
    {
        // Closes the result, minigame and company-task panels before an error panel is shown.
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.MinigameResult);
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Minigame);
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyTasks);
    }
}
