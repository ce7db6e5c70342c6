/*
 * Fetches the country list from the server and reorders it so that a fixed group of popular
 * countries comes first, sorted alphabetically, followed by every country alphabetically. It
 * caches code-to-name pairs in the player's saved data and drives a dropdown panel where the
 * player picks a country, whose code is then sent back to the server. AddCountryNames only fills
 * the cache, while ShowPanel fetches again, opens the panel and lets InformationInPanel wire up
 * its controls. The chosen dropdown index is used directly on the reordered countries array, so
 * the options must be added in that same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChoosingCountry : Singleton<ChoosingCountry>
{
    private Dropdown countriesDropdown;

    private RectTransform labelRect;

    private Image turnImage;

    private Image checkmarkImage;

    private Button selectCountryButton;

    private ScrollRect panelScrollRect;

    private CountriesNamesData countriesNamesData;

    private Country[] countries;

    private bool wasCountryChosen;

    private int chosenCountryIndex;

    private UnityAction onCountryWasSaved;

    /// <summary>
    /// Remembered scroll position of the opened dropdown list, starting at 1 (the top) and restored
    /// each time the list is opened.
    /// </summary>
    private float verticalNormalizedPosition = 1f;

    /// <summary>
    /// Each name is looked up with First, so it must exactly match a name sent by the server or
    /// reordering throws. The count (10) also sets where "Other" is inserted and which list row
    /// gets the separator line.
    /// </summary>
    private readonly List<string> sortedCountriesNames = new List<string>
    {
        "United States",
        "United Kingdom",
        "Poland",
        "Germany",
        "Brazil",
        "India",
        "Russia",
        "Netherlands",
        "Turkey",
        "Spain"
    };

    /// <summary>
    /// Only the first entry with each of these names is removed from the ordered list.
    /// </summary>
    private readonly List<string> removedCountries = new List<string>
    {
        "CountryName",
        "RU",
        ""
    };

    private void Start()
    {
        countriesNamesData = Singleton<Player>.Instance.countriesNamesData;
    }

    public void AddCountryNames(UnityAction onCountryNamesWereAdded)
    {
        Singleton<ApiManager>.Instance.GetCountries(delegate (Newtonsoft.Json.Linq.JArray countriesAsJson)
        {
            // The API returns a bare JSON array, which Unity's JsonUtility cannot parse at top
            // level, so it is wrapped in an object with an arrayOfCountries field.
            Countries countries = JsonUtility.FromJson<Countries>("{\"arrayOfCountries\":" + countriesAsJson.ToString() + "}");
            this.countries = countries.arrayOfCountries;
            ReorderAndSaveCountries();
            onCountryNamesWereAdded.Invoke();
        }, delegate
        {
            Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
        }, delegate
        {
            Singleton<ProblemWithServer>.Instance.TryToShowPanel();
        });
    }

    public void ShowPanel(UnityAction onCountryWasSaved)
    {
        this.onCountryWasSaved = onCountryWasSaved;
        wasCountryChosen = false;
        Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(base.gameObject);
        // Only the background is shown until the list arrives, and the panel content is filled
        // after the panel object exists.
        Singleton<ApiManager>.Instance.GetCountries(delegate (Newtonsoft.Json.Linq.JArray countriesAsJson)
        {
            Countries countries = JsonUtility.FromJson<Countries>("{\"arrayOfCountries\":" + countriesAsJson.ToString() + "}");
            this.countries = countries.arrayOfCountries;
            Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "", Background.LargeRectangular, Panel.ChoosingCountry, true, Direction.Right, delegate (GameObject panel)
            {
                InformationInPanel(panel);
            });
        }, delegate
        {
            Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
        }, delegate
        {
            Singleton<ProblemWithServer>.Instance.TryToShowPanel();
        });
    }

    private void InformationInPanel(GameObject panel)
    {
        countriesDropdown = panel.transform.Find("Countries").GetComponent<Dropdown>();
        labelRect = panel.transform.Find("Countries/Label").GetComponent<RectTransform>();
        turnImage = panel.transform.Find("Countries/Image").GetComponent<Image>();
        checkmarkImage = panel.transform.Find("Countries/Template/Viewport/Content/Item/Item Checkmark").GetComponent<Image>();
        selectCountryButton = panel.transform.Find("Choose Country").GetComponent<Button>();
        AddDropdownEvent();
        // Reordering must happen before AddCountriesToDropdown so that option indexes line up with
        // the countries array used in OnSelectCountryButton.
        ReorderAndSaveCountries();
        countriesDropdown.onValueChanged.AddListener(delegate (int index)
        {
            OnCountryWasSelected(index);
        });
        AddCountriesToDropdown();
        selectCountryButton.onClick.AddListener(OnSelectCountryButton);
    }

    private void ReorderAndSaveCountries()
    {
        List<Country> popularCountries = new List<Country>();
        foreach (string sortedCountriesName in sortedCountriesNames)
        {
            // The popular countries are taken from the unmodified list, before the "Republic of "
            // prefix is stripped below.
            popularCountries.Add(this.countries.First((Country country) => country.country_name == sortedCountriesName));
        }
        // Re-sorting makes display order alphabetical (Brazil, Germany, India, ...) whatever the
        // order of sortedCountriesNames.
        popularCountries = (from country in popularCountries
                orderby country.country_name
                select country).ToList();
        List<Country> orderedCountries = new List<Country>();
        orderedCountries.AddRange(popularCountries);
        // Stripping the prefix before the full sort means a name such as "Republic of Foo" is
        // shown and sorted as "Foo".
        for (int i = this.countries.Length - 1; i >= 0; i--)
        {
            this.countries[i].country_name = this.countries[i].country_name.Replace("Republic of ", string.Empty);
        }
        foreach (Country item in from country in this.countries.ToList()
                                 orderby country.country_name
                                 select country)
        {
            orderedCountries.Add(item);
        }
        RemoveIncorrectCountryNames(orderedCountries);
        // With 10 popular names, "Other" is moved to index 10, directly after the popular block
        // and ahead of the alphabetical list.
        if (this.countries.Any((Country country) => country.country_name == "Other"))
        {
            Country otherCountry = orderedCountries.First((Country country) => country.country_name == "Other");
            orderedCountries.Remove(otherCountry);
            orderedCountries.Insert(sortedCountriesNames.Count, otherCountry);
        }
        this.countries = orderedCountries.ToArray();
        // Popular countries appear twice in the ordered list, and the ContainsKey check keeps
        // their codes from being added again. A code that is already cached keeps its old name.
        foreach (Country country in this.countries)
        {
            if (!countriesNamesData.names.ContainsKey(country.country_code))
            {
                countriesNamesData.names.Add(country.country_code, country.country_name);
            }
        }
        Singleton<Player>.Instance.SaveCountry(countriesNamesData);
    }

    public void RemoveIncorrectCountryNames(List<Country> orderedCountries)
    {
        foreach (string removedCountry in removedCountries)
        {
            // Checking with Any first avoids First throwing when a name is absent.
            if (orderedCountries.Any((Country country) => country.country_name == removedCountry))
            {
                orderedCountries.Remove(orderedCountries.First((Country country) => country.country_name == removedCountry));
            }
        }
    }

    private void AddDropdownEvent()
    {
        EventTrigger.Entry entry = new EventTrigger.Entry
        {
            eventID = EventTriggerType.PointerClick
        };
        entry.callback.AddListener(delegate
        {
            // The row at index sortedCountriesNames.Count of the opened list gets its "Line" child
            // shown as a separator.
            countriesDropdown.transform.Find("Dropdown List/Viewport/Content").GetChild(sortedCountriesNames.Count).Find("Line")
                .gameObject.SetActive(value: true);
            RememberDropdownPostion();
        });
        countriesDropdown.GetComponent<EventTrigger>().triggers.Add(entry);
    }

    private void RememberDropdownPostion()
    {
        // The dropdown list object is looked up on every click and given the saved position.
        // Listeners are cleared before adding one, so that repeated opens don't stack handlers.
        panelScrollRect = countriesDropdown.transform.Find("Dropdown List").GetComponent<ScrollRect>();
        panelScrollRect.verticalNormalizedPosition = verticalNormalizedPosition;
        panelScrollRect.onValueChanged.RemoveAllListeners();
        panelScrollRect.onValueChanged.AddListener(SaveVerticalNormalizedPosition);
    }

    private void AddCountriesToDropdown()
    {
        countriesDropdown.options.Clear();
        foreach (Country country in countries)
        {
            countriesDropdown.options.Add(new Dropdown.OptionData(country.country_name, Singleton<Flags>.Instance.GetCountryFlag(country.country_code)));
        }
    }

    private void SaveVerticalNormalizedPosition(Vector2 position)
    {
        verticalNormalizedPosition = panelScrollRect.verticalNormalizedPosition;
    }

    /// <summary>
    /// Every selection updates the index, but the one-time UI changes run only on the first
    /// selection after ShowPanel resets wasCountryChosen. These changes shift the label 100 units
    /// right, make turnImage opaque, show the checkmark and enable the button.
    /// </summary>
    private void OnCountryWasSelected(int index)
    {
        chosenCountryIndex = index;
        if (!wasCountryChosen)
        {
            wasCountryChosen = true;
            float x = 100f;
            labelRect.anchoredPosition += new Vector2(x, 0f);
            turnImage.color = new Color(1f, 1f, 1f, 1f);
            checkmarkImage.enabled = true;
            selectCountryButton.interactable = true;
        }
    }

    private void OnSelectCountryButton()
    {
        // The panel is closed and only its background is shown while the save request runs.
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.ChoosingCountry);
        Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(base.gameObject);
        string countryCode = countries[chosenCountryIndex].country_code;
        Singleton<ApiManager>.Instance.SavePlayersCountryCode(countryCode, delegate
        {
            // On success the code is stored on the player and saved locally, the menu flag is
            // refreshed, and then the callback passed to ShowPanel runs if one was given.
            Singleton<Player>.Instance.countryCode = countryCode;
            SaveGame.SaveString("countryCode", countryCode, false);
            Singleton<Menu>.Instance.UpdateFlag();
            if (onCountryWasSaved != null)
            {
                onCountryWasSaved();
            }
        }, delegate
        {
            Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
        }, delegate
        {
            Singleton<ProblemWithServer>.Instance.TryToShowPanel();
        });
    }

    public string GetCountryName(string countryCode)
    {
        // A code missing from the cache is not handled here, so callers can check
        // WasCountryNameSaved first.
        return countriesNamesData.names[countryCode];
    }

    public bool WasCountryNameSaved(string countryCode)
    {
        return countriesNamesData.names.ContainsKey(countryCode);
    }

    public bool AreCountryNamesAvailable()
    {
        return countriesNamesData.names.Count > 0;
    }

    public bool WasCountrySelected()
    {
        // A null countryCode on the player means no country has been chosen yet.
        return Singleton<Player>.Instance.countryCode != null;
    }
}
