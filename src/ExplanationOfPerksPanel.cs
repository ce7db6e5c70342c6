/*
 * Opens the perk explanation panel and, once its object is available, rewrites each perk's
 * information text into a translated bullet list. The first integer in each line is swapped for a
 * "/1/" placeholder to form the localization key, and the number is put back into the translated
 * text.
 */
using System;
using System.Runtime.CompilerServices;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ExplanationOfPerksPanel : Singleton<ExplanationOfPerksPanel>
{
	public void ShowPanel()
	{
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, string.Empty, Background.MediumToLarge, Panel.ExplanationOfPerks, false, null, delegate(GameObject go)
		{
			base.StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.ExplanationOfPerks, go.transform.Find("Mask").GetComponent<ScrollRect>(), false, false));
			foreach (Transform perk in go.transform.Find("Mask/Content"))
			{
				TextMeshProUGUI information = perk.Find("Information").GetComponent<TextMeshProUGUI>();
				string[] lines = information.text.Split(new char[]
				{
					'\n'
				}, StringSplitOptions.RemoveEmptyEntries);
				string explanation = string.Empty;
				for (int i = 0; i < lines.Length; i++)
				{
					string line = lines[i];
					int number = 0;
					bool numberFound = false;
					string[] words = line.Split(new char[]
					{
						' '
					});
					for (int j = 0; j < words.Length; j++)
					{
						string word = words[j];
						// TryParse sets number to 0 when it fails, so a line with no integer ends
						// the loop with number 0.
						numberFound = int.TryParse(word, out number);
						if (numberFound)
						{
							break;
						}
					}
					// Example: "Gain 5 gold" gives the key "Gain /1/ gold", and the "/1/" in the
					// translation becomes "5" again.
					string key = line.Replace(number.ToString(), "/1/");
					explanation = explanation + "- " + LocalizationManager.GetTextTranslation(key).Replace("/1/", number.ToString()) + "\n";
				}
				// Adds blank lines until the text has four newlines; a perk with four or more
				// lines gets no padding.
				for (int k = lines.Length; k < 4; k++)
				{
					explanation += "\n";
				}
				information.text = explanation;
			}
		}, null, null, null, null, false, false);
	}
}
