/*
 * Drives a tappable progress bar: SetValue maps a 0–100 percent onto the fill and label, and each
 * mouse press while canTap is set spawns smoke, shows pressed sprites for 0.125 seconds, speeds up
 * CarSeller, tries to hide the CarParked tutorial step and adds one tap achievement.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ParkingProgressbar : MonoBehaviour
{
    /// <summary>
    /// Static, so one flag gates taps on every instance at once.
    /// </summary>
    public static bool canTap = true;
    public Image fillImage;
    public Image buttonImage;
    public TextMeshProUGUI percentText;
    public Sprite fillSpriteNormal;
    public Sprite fillSpritePressed;
    public Sprite buttonSpriteNormal;
    public Sprite buttonSpritePressed;
    public GameObject animationsContainer;

    public void SetValue(float percent)
    {
        // fillAmount expects 0–1, so 50 becomes 0.5.
        fillImage.fillAmount = percent / 100;
        // Rounded and capped only above, so 100.4 shows "100%".
        percentText.text = Mathf.Min(100, Mathf.RoundToInt(percent)) + "%";
    }

    IEnumerator ChangeSprites(float stayTime)
    {
        yield return new WaitForSeconds(stayTime);
        fillImage.sprite = fillSpriteNormal;
        buttonImage.sprite = buttonSpriteNormal;
    }

    private void OnMouseDown()
    {
        if (canTap)
        {
            SmokeAnimation();
            UpdateButtonSprites();
            CarSeller.Instance.SpeedUp();
            Tutorial.Instance.TryToHide(TutorialStep.CarParked);
            Achievements.Instance.AddAmountToAchievement(1, AchievementType.Tap);
        }
    }

    private void UpdateButtonSprites()
    {
        fillImage.sprite = fillSpritePressed;
        buttonImage.sprite = buttonSpritePressed;
        StartCoroutine(ChangeSprites(0.125f));
    }

    private void SmokeAnimation()
    {
        GameObject smoke;
        smoke = (GameObject)Instantiate(Resources.Load("Animations/Smoke"), animationsContainer.transform);
        // The smoke clone is removed after two seconds.
        Destroy(smoke, 2);
    }
}
