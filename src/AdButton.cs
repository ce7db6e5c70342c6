/*
 * Keeps the attached button clickable only while an ad is available, rechecking at start and on
 * every adAvailabilityChanged event.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AdButton : MonoBehaviour
{
    Button _button;

	// Use this for initialization	
	void Start ()
    {
        _button = GetComponent<Button>();
        // Sets the state once now, so it is right even before any availability event fires.
        UpdateButton();
        EventManager.AddListener("adAvailabilityChanged", UpdateButton);
    }

    private void UpdateButton()
    {
        _button.interactable = Ads.Instance.IsAdAvailable();
    }
}
