/*
 * Reads and changes the choices held in Player's SettingsData, saving through Player after each
 * change. The language is applied to I2's LocalizationManager. Start waits until Player has
 * settings data, then applies the saved language if there is one. selectedLanguage maps I2's
 * current language back to a SystemLanguage and falls back to Polish when none matches.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

// Sound, music and language; kept in Player's "settings"
public class Settings : Singleton<Settings>
{
    protected Settings() {}

    /// <summary>
    /// Read through Player on every access, so it is null until Player has settings; callers other
    /// than ApplySavedLanguage need those settings loaded first.
    /// </summary>
    public SettingsData data => Singleton<Player>.Instance.settingsData;

    // Languages the player can choose, by I2 language name = SystemLanguage name
    public readonly Dictionary<SystemLanguage, Language> languages = new Dictionary<SystemLanguage, Language>
    {
        { SystemLanguage.Polish, new Language { name = "Polski", countryCode = "pl" } },
        { SystemLanguage.English, new Language { name = "English", countryCode = "gb" } },
        { SystemLanguage.German, new Language { name = "Deutsch", countryCode = "de" } },
        { SystemLanguage.Spanish, new Language { name = "Español", countryCode = "es" } },
        { SystemLanguage.French, new Language { name = "Français", countryCode = "fr" } },
        { SystemLanguage.Turkish, new Language { name = "Türkçe", countryCode = "tr" } },
        { SystemLanguage.Indonesian, new Language { name = "Bahasa Indonesia", countryCode = "id" } }
    };

    /// <summary>
    /// Matched by the enum's name, e.g. SystemLanguage.German gives "German"; a current language
    /// not in the dictionary returns Polish.
    /// </summary>
    public SystemLanguage selectedLanguage
    {
        get
        {
            foreach (SystemLanguage language in languages.Keys)
                if (language.ToString() == LocalizationManager.CurrentLanguage)
                    return language;
            return SystemLanguage.Polish;
        }
    }

    private void Start()
    {
        StartCoroutine(ApplySavedLanguage());
    }

    private IEnumerator ApplySavedLanguage()
    {
        // Checks every frame until Player's settings exist.
        yield return new WaitUntil(() => data != null);
        // A null or empty saved language leaves I2's current language unchanged.
        if (!string.IsNullOrEmpty(data.language))
            LocalizationManager.CurrentLanguage = data.language;
    }

    public bool IsSelectedLanguagePolish()
    {
        return selectedLanguage == SystemLanguage.Polish;
    }

    public void SetSelectedLanguage(SystemLanguage language)
    {
        // Stored as the enum name, so ApplySavedLanguage can hand it straight to I2 on the next
        // start.
        data.language = language.ToString();
        LocalizationManager.CurrentLanguage = data.language;
        Singleton<Player>.Instance.SaveSettings(data);
    }

    public void ToggleSound()
    {
        data.isSoundOn = !data.isSoundOn;
        Singleton<Player>.Instance.SaveSettings(data);
    }

    public void ToggleMusic()
    {
        data.isMusicOn = !data.isMusicOn;
        // Music starts or stops at once; the sound toggle has no such call, and its flag is only
        // saved.
        if (data.isMusicOn)
            Singleton<Sounds>.Instance.PlayMusic();
        else
            Singleton<Sounds>.Instance.StopMusic();
        Singleton<Player>.Instance.SaveSettings(data);
    }
}
