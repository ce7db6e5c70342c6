/*
 * Shows a congratulations panel through the shared panel manager, fills in a localized message
 * chosen by type, wires its OK button to close it, and plays a sound.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class Congratulations : Singleton<Congratulations>
{
	public void ShowPanel(CongratulationsType type, UnityEngine.Events.UnityAction action)
	{
		PanelManager.Instance.ShowPanel(this.gameObject, "Gratulacje!", Background.MediumOrange, Panel.Congratulations,
											true, Direction.Left, (panel) =>
		{
			Transform infoTransform = panel.transform.Find("Information");
			TMPro.TextMeshProUGUI infoText = infoTransform.GetComponent<TMPro.TextMeshProUGUI>();
			// Any type other than AllStandsBuilt falls back to the second message.
			infoText.text = (type == CongratulationsType.AllStandsBuilt ? I2.Loc.LocalizationManager.GetTextTranslation("Wybudowałeś całą linię produkcyjną!") : I2.Loc.LocalizationManager.GetTextTranslation("Gratuluje, właśnie założyłeś spółkę!"));
			Button okbutton = panel.transform.Find("OK button").GetComponent<Button>();

			// Closing goes through the panel manager by panel id instead of acting on the panel
			// object directly.
			okbutton.onClick.AddListener(() => { PanelManager.Instance.TryToClosePanel(Panel.Congratulations); });
		}, null, null, null,
		() => { action(); },
		false, false);

		// The sound plays right after the show request is made, not from inside the panel setup
		// callback.
		Sounds.Instance.PlaySound(SoundName.CongratulationsAndAchievement);
	}
}
