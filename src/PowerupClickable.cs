/*
 * Turns a click into a powerupClicked event and one PowerUp achievement step.
 */
using UnityEngine;


public class PowerupClickable : MonoBehaviour
{
    DefaultPowerup PowerupObject;

    private void Awake()
    {
        // Expects the parent object to hold a DefaultPowerup, whose name and id Click sends.
        PowerupObject = transform.parent.GetComponent<DefaultPowerup>();
    }

    public void Click()
    {
        EventManager.TriggerEvent("powerupClicked", PowerupObject.powerupName, PowerupObject.powerupId);
        Achievements.Instance.AddAmountToAchievement(1L, AchievementType.PowerUp);
    }
}
