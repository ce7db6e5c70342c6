/*
 * Fills and shows a panel with a Roe or Kite powerup's icon and translated bonus text. The isShown
 * flag makes repeat Show calls do nothing until Close clears it.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class PowerupInfoPanel : MonoBehaviour
{

    public Image currentIcon;
    public TMPro.TextMeshProUGUI bonus;
    private bool isShown;

    public void Close()
    {
        isShown = false;
    }

    public void Show(RoePowerup powerup)
    {
        if (this.isShown)
        {
            return;
        }

        this.isShown = true;

        this.currentIcon.sprite = powerup.icon;
        // bonusDescription is passed to LocalizationManager as the term to translate.
        this.bonus.text = LocalizationManager.GetTextTranslation(powerup.bonusDescription);
        gameObject.SetActive(true);
    }

    public void Show(KitePowerup powerup)
    {
        if (this.isShown)
        {
            return;
        }

        this.isShown = true;

        this.currentIcon.sprite = powerup.icon;
        this.bonus.text = LocalizationManager.GetTextTranslation(powerup.bonusDescription);
        gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        // Deactivating the panel destroys its object instead of keeping it for reuse.
        Destroy(base.gameObject);
    }
}
