/*
 * Drives the achievements panel. When it is shown, it clones a template row once for each
 * achievement that still has levels, and fills in each row's reward, target, collect button and
 * progress bar. Later changes arrive through OnAddOrSetAmountForAchievement. If the panel is open,
 * the achievement's row is redrawn or removed. If it is closed, a newly collectable reward pulses
 * the menu button and spawns an unlock animation, and Show clears both when the panel opens. Each
 * row is reached through achievement.container, which InformationInPanel sets.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using UnityEngine.Events;

public class AchievementsPanel : Singleton<AchievementsPanel>
{

    public GameObject achievementUnlockedAnimationContainer;

    public Animator menuPulseAnimator;
    /// <summary>
    /// Animator bool parameter name, used by the menu animator and by every collect button's
    /// animator.
    /// </summary>
    string pulse = "Pulse";
    /// <summary>
    /// Most recently spawned unlock animation, kept so Show can destroy it when the panel opens.
    /// </summary>
    GameObject unlockedAnimation;

    void PlayPulseAnimation()
    {
        StartOrStopMenuPulseAnimation(true);
    }
    public void StartOrStopMenuPulseAnimation(bool value)
    {
        menuPulseAnimator.SetBool(pulse, value);
    }

    void PlayAchievementUnlockedAnimation()
    {
        // The static isPlaying flag lets only one unlock animation exist while it is set, but the
        // sound plays on every call.
        if (!AchievementUnlockedAnimation.isPlaying)
        {
            AchievementUnlockedAnimation.isPlaying = true;
            unlockedAnimation = (GameObject)Instantiate(Resources.Load("Panels/Achievements/Achievement unlocked animation"), achievementUnlockedAnimationContainer.transform);
        }
        Sounds.Instance.PlaySound(SoundName.CongratulationsAndAchievement);
    }
    
    public void OnAddOrSetAmountForAchievement(long previousAmount, long previousLevel, Achievement achievement, bool rewardCouldBeCollected)
    {
        // With the panel hidden, the effects fire only when rewardCouldBeCollected is false and
        // the reward is now collectable, so a reward that was already collectable does not replay
        // them.
        if (PanelManager.Instance.IsPanelVisible(Panel.Achievements))
        {
            // The row is redrawn only if levels remain and the amount or level changed. If no
            // levels remain, the row is destroyed instead.
            if (this.ShouldRefreshAchievementContainer(previousAmount, previousLevel, achievement))
            {
                this.RefreshAchievementContainer(achievement);
            }
            else if (this.ShouldDestroyAchievementContainer(achievement))
            {
                Destroy(achievement.container);
            }
        }
        else if (!rewardCouldBeCollected)
        {
            if (achievement.rewardCanBeCollected)
            {
                this.PlayPulseAnimation();
                this.PlayAchievementUnlockedAnimation();
            }
        }
    }

    public void Show(bool playSound)
    {
        // PanelManager calls InformationInPanel with the panel object to build the rows, and the
        // final callback puts panels back above the top bar.
        PanelManager.Instance.ShowPanel(gameObject, "Osiągnięcia", Background.Metal, Panel.Achievements, playSound, Direction.Right, (go) => this.InformationInPanel(go), null, null, null, () => TopBarPaymentAnimation.Instance.PanelsOnTop());
        // Opening the panel acknowledges pending unlocks: the menu stops pulsing and any unlock
        // animation is removed.
        StartOrStopMenuPulseAnimation(false);
        if (this.unlockedAnimation != null)
        {
            Destroy(this.unlockedAnimation);
        }
        TopBarPaymentAnimation.Instance.TopBarOnTop();
    }

    private void InformationInPanel(GameObject go)
    {
        StartCoroutine(PanelManager.Instance.SetScrollRect(Panel.Achievements, go.transform.Find("Scroll rect").GetComponent<ScrollRect>(), true, false));
        GameObject prefab = go.transform.Find("Scroll rect/Mask/Content/Achievement container").gameObject;
        Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/achievements");
        // The counter advances for skipped achievements too, so sprite indexes follow list
        // position. For example, the third achievement uses sprites[2] even if the first two are
        // finished.
        int achievementId = 0;
        foreach (Achievement achievement in Achievements.Instance.data.achievements)
        {
            achievementId++;
            if (achievement.NoMoreLevels())
            {
                continue;
            }
            // Clones go under the template's parent, and the template itself is destroyed
            // afterwards so that only real rows remain.
            GameObject container = Instantiate(prefab, prefab.transform.parent);
            container.transform.Find("Image").GetComponent<Image>().sprite = sprites[achievementId - 1];
            achievement.container = container;
            InformationInAchievementContainer(achievement);
        }
        Destroy(prefab);
    }
    private void InformationInAchievementContainer(Achievement achievement)
    {
        GameObject container = achievement.container;
        container.transform.Find("Reward").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Nagroda:") + "\n" + achievement.GetReward() + "x " + Sprites.crystalsSprite;
        container.transform.Find("Target").GetComponent<TextMeshProUGUI>().text = achievement.GetTarget();
        Button collectButton = container.transform.Find("Collect").GetComponent<Button>();
        // The button is usable and pulsing only while the reward can be collected.
        collectButton.interactable = achievement.rewardCanBeCollected;
        collectButton.GetComponent<Animator>().SetBool(pulse, collectButton.interactable);
        if (collectButton.interactable)
        {
            // Clearing listeners first stops repeated refreshes from stacking several
            // CollectReward calls onto one click.
            collectButton.onClick.RemoveAllListeners();
            collectButton.onClick.AddListener(() => {
                achievement.CollectReward();
                // After collecting, the row shows the next level, or it is removed once the last
                // level is done.
                if (!achievement.NoMoreLevels())
                {
                    this.RefreshAchievementContainer(achievement);
                }
                else
                {
                    Destroy(achievement.container);
                }
                Sounds.Instance.PlaySound(SoundName.CongratulationsAndAchievement);
            });
        }
        float progress = achievement.GetProgress();
        container.transform.Find("Progress").GetComponent<Slider>().value = progress;
        // The right end cap appears only at full progress (1 or more).
        container.transform.Find("Progress/Right end").gameObject.SetActive((progress >= 1f));
        container.transform.Find("Progress/Fill Area/Description").GetComponent<Text>().text = achievement.GetDescriptionOfProgress();
    }

    private bool ShouldRefreshAchievementContainer(long previousAmount, long previousLevel, Achievement achievement)
    {
        return !achievement.NoMoreLevels() && (previousAmount != achievement.amount || previousLevel != achievement.level);
    }
    private bool ShouldDestroyAchievementContainer(Achievement achievement)
    {
        return achievement.NoMoreLevels();
    }
    private void RefreshAchievementContainer(Achievement achievement)
    {
        InformationInAchievementContainer(achievement);
    }
}
