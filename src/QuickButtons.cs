using UnityEngine;
using UnityEngine.UI;

// Bubbles over a stand that has no materials: quick ways to get them; each bubble is a Button with a PayButton
public class QuickButtons : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
        UpdateButtons(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    // Shows only the bubbles the player can pay for now; refreshPayButtons first updates their (set up) PayButtons: a PayButton that has just updated itself passes false
    public void UpdateButtons(bool refreshPayButtons)
    {
        foreach (Transform bubble in transform)
        {
            PayButton payButton = bubble.GetComponent<PayButton>();
            if (payButton == null)
                continue;

            // Bubbles with price 0 keep their current interactable state.
            if (refreshPayButtons && payButton.price > 0)
                payButton.SetInteractable();

            // A bubble is visible exactly when its Button is interactable.
            bubble.gameObject.SetActive(bubble.GetComponent<Button>().interactable);
        }
    }
}
