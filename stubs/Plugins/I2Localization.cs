// Stands in for I2 Localization (I2.Loc): LocalizationManager, the Localize component and ILocalizationParamsManager.
// The project has no language data, so a term translates to itself; the current language is what the game last set.
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace I2.Loc
{
	public interface ILocalizationParamsManager
	{
		string GetParameterValue(string Param);
	}

	public static class LocalizationManager
	{
		static string currentLanguage = "English";
		static bool changeCultureInfo;

		public static string CurrentLanguage
		{
			get { return currentLanguage; }
			set
			{
				currentLanguage = value;
				if (changeCultureInfo) SetCultureInfo();
				foreach (Localize loc in Object.FindObjectsOfType<Localize>()) loc.OnLocalize(true);
			}
		}

		public static void EnableChangingCultureInfo(bool bEnable)
		{
			changeCultureInfo = bEnable;
			if (bEnable) SetCultureInfo();
		}

		// "Spanish/Castilian" -> the culture whose English name is "Spanish"
		static void SetCultureInfo()
		{
			string name = (currentLanguage ?? "").Split('/', '(')[0].Trim();
			CultureInfo culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c => c.EnglishName == name);
			if (culture != null) CultureInfo.CurrentCulture = culture;
		}

		public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			return Term;
		}

		// Project-side helper: the text is its own key; without a translation the text comes back.
		public static string GetTextTranslation(string text)
		{
			return GetTermTranslation(text) ?? text;
		}
	}

	// Puts the translation of Term (or of the label's own text) into the Text / TMP_Text on its object, filling {[PARAM]} from ILocalizationParamsManager components.
	public class Localize : MonoBehaviour
	{
		public string Term;

		void OnEnable()
		{
			OnLocalize();
		}

		public void OnLocalize(bool Force = false)
		{
			UnityEngine.UI.Text label = GetComponent<UnityEngine.UI.Text>();
			TMPro.TMP_Text tmp = GetComponent<TMPro.TMP_Text>();
			if (string.IsNullOrEmpty(Term)) Term = label != null ? label.text : tmp != null ? tmp.text : null;
			if (string.IsNullOrEmpty(Term)) return;
			string text = LocalizationManager.GetTermTranslation(Term);
			foreach (ILocalizationParamsManager p in GetComponents<Component>().OfType<ILocalizationParamsManager>())
				text = Regex.Replace(text, @"\{\[(.*?)\]\}", m => p.GetParameterValue(m.Groups[1].Value) ?? m.Value);
			if (label != null) label.text = text;
			if (tmp != null) tmp.text = text;
		}
	}
}
