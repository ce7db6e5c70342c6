/*
 * Drives a percent progress bar with a press effect. SetValue updates the fill and the label.
 * StartAnimation spawns a smoke effect and swaps both images to their pressed sprites. A coroutine
 * then restores the normal sprites through NormalSprites after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class StandAndStorehouseProgressbar : MonoBehaviour
{
    public Image fillImage;
    public Image buttonImage;
    public TextMeshProUGUI percentText;

    public Sprite fillSpriteNormal;
    public Sprite fillSpritePressed;
    public Sprite buttonSpriteNormal;
    public Sprite buttonSpritePressed;

    public GameObject animationsContainer;

    public void NormalSprites()
    {
        this.fillImage.sprite = this.fillSpriteNormal;
        this.buttonImage.sprite = this.buttonSpriteNormal;
    }

    public void SetValue(float value)
    {
        // Value is on a 0 to 100 scale, so 45 fills 0.45 of the image.
        this.fillImage.fillAmount = value / 100;
        // Rounded and capped, so 99.6 shows 100% and 130 still shows 100%.
        this.percentText.text = Mathf.Min(100, Mathf.RoundToInt(value)) + "%";
    }

    public void StartAnimation()
    {
        GameObject finishingAnimation = (GameObject)Instantiate(Resources.Load("Animations/Smoke"), animationsContainer.transform);

        float maxRemainingTime = 2.0f;
        float remainingTime = 0.125f;

        this.fillImage.sprite = this.fillSpritePressed;
        this.buttonImage.sprite = this.buttonSpritePressed;

        StartCoroutine(ChangeSprites(remainingTime));

        // The smoke is destroyed after two seconds, independently of the sprite revert.
        Destroy(finishingAnimation, maxRemainingTime);
    }

    IEnumerator ChangeSprites(float remainingTime)
    {
        yield return new WaitForSeconds(remainingTime);
        NormalSprites();
    }
}
