using System.Collections;
using TMPro;
using UnityEngine;

// "+amount" / "-amount" rising where the player pays or earns (this object's place); TopBarPaymentAnimation flies sprites from here too
public class PaymentAnimation : Singleton<PaymentAnimation>
{
    protected PaymentAnimation() {}

    public float animationTime = 1.5f;

    /// <summary>
    /// One-shot: it suppresses only the next Show call, whatever its amount or currency.
    /// </summary>
    private bool doNotShowNextAnimation;

    public Vector3 position => transform.position;

    // The next payment is shown another way (e.g. by TopBarPaymentAnimation) or not at all
    public void DoNotShowNextAnimation()
    {
        doNotShowNextAnimation = true;
    }

    public void Show(long amount, string sprite, bool subtracted)
    {
        if (doNotShowNextAnimation)
        {
            // The skipped call clears the flag, so each suppression needs its own
            // DoNotShowNextAnimation.
            doNotShowNextAnimation = false;
            return;
        }

        GameObject animation = Instantiate(Resources.Load("Animations/Payment animation") as GameObject, transform);
        // Example: amount 1500 with subtracted true gives "-", the formatted amount, then the
        // sprite tag.
        animation.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = (subtracted ? "-" : "+") + DisplayedAmount.GetDisplayedAmount(amount) + " " + sprite;
        StartCoroutine(DestroyAfterAnimation(animation));
    }

    private IEnumerator DestroyAfterAnimation(GameObject animation)
    {
        // The instance lasts animationTime seconds, 1.5 by default.
        yield return new WaitForSeconds(animationTime);
        Destroy(animation);
    }
}
