/*
 * Shows a ranking of countries by total fans and scrolls it to the player's country. ShowPanel
 * loads country names if needed, then requests results from the API. OnResultsReceived stores the
 * parsed list in results before showing the panel, whose fill callback is InformationInPanel. That
 * callback clones a template row for each result with a saved country name and then calls
 * SetPlayersPositionInScrollRect, which recomputes the same filtered list.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FansBattle : Singleton<FansBattle> {

    /// <summary>
    /// Server order is kept, so the numbers shown as places follow this list's order.
    /// </summary>
    private List<FansBattleJSON> results;

    public void ShowPanel() {
        Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(gameObject);
        UnityEngine.Events.UnityAction action = () => {
            Singleton<ApiManager>.Instance.GetFansBattleResults(OnResultsReceived, delegate {
                Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
            }, delegate {
                Singleton<ProblemWithServer>.Instance.TryToShowPanel();
            });
        };
        // The request waits until names are available because the row filter and the country
        // labels both rely on them.
        if (Singleton<ChoosingCountry>.Instance.AreCountryNamesAvailable()) {
            action();
        }
        else {
            Singleton<ChoosingCountry>.Instance.AddCountryNames(action);
        }
    }

    private void OnResultsReceived(JArray resultsJson) {
        results = Newtonsoft.Json.JsonConvert.DeserializeObject<List<FansBattleJSON>>(resultsJson.ToString());
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Pojedynek fanów", Background.Large, Panel.FansBattle, true, Direction.Right, (GameObject panel) => InformationInPanel(panel), null, null, null, null, false, false);
        Singleton<Sounds>.Instance.PlaySound(SoundName.FansBattleResults);
    }

    private void InformationInPanel(GameObject panel) {
        GameObject template = panel.transform.Find("Results container/Scroll rect/Mask/Content/Result container").gameObject;
        int place = 0;
        foreach (FansBattleJSON result in results) {
            // A null code is checked as an empty string. Skipped rows do not advance place, so the
            // numbering has no gaps.
            if (!Singleton<ChoosingCountry>.Instance.WasCountryNameSaved(result.country_code ?? string.Empty)) {
                continue;
            }
            bool isPlayersCountry = result.country_code == Singleton<Player>.Instance.countryCode;
            GameObject row = Object.Instantiate<GameObject>(template, template.transform.parent);
            row.transform.Find("Background").gameObject.SetActive(isPlayersCountry);
            Text placeText = row.transform.Find("Place").gameObject.GetComponent<Text>();
            placeText.text = $"{++place}.";
            Text countryText = row.transform.Find("Country").gameObject.GetComponent<Text>();
            countryText.text = Singleton<ChoosingCountry>.Instance.GetCountryName(result.country_code);
            Image flag = row.transform.Find("Flag").gameObject.GetComponent<Image>();
            flag.sprite = Singleton<Flags>.Instance.GetCountryFlag(result.country_code);
            flag.enabled = flag.sprite != null;
            Text fansText = row.transform.Find("Fans").gameObject.GetComponent<Text>();
            fansText.text = DisplayedAmount.GetDisplayedAmount(result.total_fans);
            if (isPlayersCountry) {
                Singleton<AppearanceOfText>.Instance.Color(new List<Text> {
                        placeText,
                        countryText,
                        fansText
                });
            }
        }

        // The template is removed only after all clones are made, so it never shows as an extra
        // row.
        Object.Destroy(template);
        SetPlayersPositionInScrollRect(panel);
    }

    private static bool IsPlayersCountry(FansBattleJSON result) {
        return result.country_code == Singleton<Player>.Instance.countryCode;
    }

    private void SetPlayersPositionInScrollRect(GameObject panel) {
        const int offset = 10;
        // This must use the same filter as InformationInPanel, so that indexes match the rows on
        // screen.
        List<FansBattleJSON> shownResults = results.Where(result => Singleton<ChoosingCountry>.Instance.WasCountryNameSaved(result.country_code ?? string.Empty)).ToList();
        int count = shownResults.Count;
        int middle = count / 2;
        // First throws if the player's country is not among the shown results.
        int playersIndex = shownResults.IndexOf(shownResults.First(IsPlayersCountry));
        // A middle of zero (one result or none) would divide by zero, so the distance is set to 0.
        float distanceFromMiddle = middle == 0 ? 0f : (float)System.Math.Abs(middle - playersIndex) / middle;
        // Example with count 20: middle is 10. Index 4 gives a distance of 0.6 and a shift of
        // 5*0.6=3, so 1-(4-3)/20=0.95. Index 16 gives 1-(16+3)/20=0.05.
        float position = 1f - (playersIndex - (playersIndex < middle ? 1 : -1) * (offset / 2 * distanceFromMiddle)) / count;
        StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(panel.transform.Find("Results container/Scroll rect").GetComponent<ScrollRect>(), position));
    }
}
