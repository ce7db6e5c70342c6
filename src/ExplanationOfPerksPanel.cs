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
			foreach (Transform transform in go.transform.Find("Mask/Content"))
			{
				TextMeshProUGUI component = transform.transform.Find("Information").GetComponent<TextMeshProUGUI>();
				string[] array = component.text.Split(new char[]
				{
					'\n'
				}, StringSplitOptions.RemoveEmptyEntries);
				string text = string.Empty;
				string[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					string text2 = array2[i];
					int num = 0;
					bool flag = false;
					string[] array3 = text2.Split(new char[]
					{
						' '
					});
					for (int j = 0; j < array3.Length; j++)
					{
						string s = array3[j];
						flag = int.TryParse(s, out num);
						if (flag)
						{
							break;
						}
					}
					string key = text2.Replace(num.ToString(), "/1/");
					text = text + "- " + LocalizationManager.GetTextTranslation(key).Replace("/1/", num.ToString()) + "\n";
				}
				for (int k = array.Length; k < 4; k++)
				{
					text += "\n";
				}
				component.text = text;
			}
		}, null, null, null, null, false, false);
	}
}
