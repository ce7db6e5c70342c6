/*
 * Fills and opens one panel that either builds a new stand or upgrades an existing one.
 * ShowBuildPanel or ShowUpgradePanel stores the stand and the mode in fields. ShowPanel then asks
 * PanelManager to open the panel. In the callback that receives the panel object,
 * InformationInPanel writes the sprite, texts, sliders and pay button. Both fields must be set
 * before ShowPanel runs, because the callback and InformationInPanel read them rather than taking
 * parameters.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class BuildOrUpgradeStandPanel : MonoBehaviour
{
    /// <summary>
    /// Mode of the current showing; ShowPanel and InformationInPanel read it to pick the Build or
    /// Upgrade layout.
    /// </summary>
    private StandPanel standPanel;

    private Stand stand;

    public void ShowBuildPanel(Stand stand)
    {
        this.stand = stand;
        standPanel = StandPanel.Build;
        ShowPanel();
    }

    public void ShowUpgradePanel(Stand stand)
    {
        this.stand = stand;
        standPanel = StandPanel.Upgrade;
        ShowPanel();
        Singleton<Tutorial>.Instance.TryToShow(TutorialStep.UpgradeButton, null, 0f);
    }

    public void ShowPanel()
    {
        // Any mode whose enum value is not zero opens the UpgradeStand panel. The first delegate
        // fills the opened panel object. The last delegate hides the upgrade tutorial step.
        PanelManager.Instance.ShowPanel(base.gameObject, "Stanowisko - " + stand.standName, Background.Black91, (standPanel != 0) ? Panel.UpgradeStand : Panel.BuildStand, true, Direction.Left, delegate(GameObject obj)
        {
            if (standPanel == StandPanel.Build && stand.IsFirstStand())
            {
                Tutorial.Instance.DisableButton(PanelManager.Instance.GetCloseButton(Panel.BuildStand), true);
            }
            if (standPanel == StandPanel.Build)
            {
                // Fixes the final building time before InformationInPanel reads
                // finalBuildingTimeInSeconds for the construction-time text.
                stand.SetFinalBuildingTimeInSeconds();
            }
            InformationInPanel(stand, obj);
            if (stand.IsFirstStand())
            {
                Tutorial.Instance.TryToHide(TutorialStep.EnteringNick);
                Tutorial.Instance.UpdateButtons(true);
                StartCoroutine(Tutorial.Instance.TryToShowWithDelay(TutorialStep.BuildButton));
            }
        }, null, null, null, delegate
        {
            Tutorial.Instance.TryToHide(TutorialStep.UpgradeButton);
        }, false, false);
    }

    private void InformationInPanel(Stand stand, GameObject go)
    {
        // True when level is at or above maxLevel - 1; with maxLevel 5, levels 4 and up count as
        // maximum.
        bool isMaxLevel = stand.level >= stand.maxLevel - 1;
        // Build always shows sprite 0. Upgrade previews the next level's sprite at level + 1.
        int index = (standPanel == StandPanel.Build) ? 0 : (stand.level + 1);
        // At max level the index drops by one so it points at the current level's sprite. For
        // example, with maxLevel 5 and level 4 the index is 5 - 1 = 4, while level 2 gives 3.
        go.transform.Find("Frame/Stand").GetComponent<Image>().sprite = Resources.LoadAll<Sprite>("Sprites/Stands/stand " + stand.number)[index - (isMaxLevel ? 1 : 0)];
        go.transform.Find("Content of description").GetComponent<TextMeshProUGUI>().text = I2.Loc.LocalizationManager.GetTextTranslation(stand.description);
        if (standPanel == StandPanel.Build)
        {
            go.transform.Find("Construction time").GetComponent<TextMeshProUGUI>().text = I2.Loc.LocalizationManager.GetTextTranslation("Czas budowy") + " " + DisplayedLeftTime.WithSquareBrackets(stand.finalBuildingTimeInSeconds);
            int buildingPrice = stand.buildingPrice;
            go.transform.Find("Construct button/Pay").GetComponent<TextMeshProUGUI>().text = I2.Loc.LocalizationManager.GetTextTranslation("Wybuduj") + " " + DisplayedAmount.GetDisplayedAmount(buildingPrice) + " " + Sprites.moneySprite;
            Button constructButton = go.transform.Find("Construct button").GetComponent<Button>();
            // Closes the build panel first, then starts building. For the first stand it also
            // hides the build tutorial step.
            constructButton.onClick.AddListener(delegate
            {
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.BuildStand);
                stand.StartBuilding();
                if (stand.IsFirstStand())
                {
                    Singleton<Tutorial>.Instance.TryToHide(TutorialStep.BuildButton);
                }
            });
            // The PayButton is added to the construct button and kept on the stand, priced in
            // money at the building price.
            stand.payButton = constructButton.gameObject.AddComponent<PayButton>();
            stand.payButton.SetTypeAndPrice(PayButtonType.Money, buildingPrice);
        }
        else
        {
            // With no worker assigned, the worker share counts as 0%.
            int workerAccuracy = (stand.worker == null) ? 0 : stand.worker.characteristics.accuracy;
            int accuracy = stand.GetAccuracy();
            int accuracySum = workerAccuracy + accuracy;
            int maxPercent = 100;
            string workerLabel = I2.Loc.LocalizationManager.GetTextTranslation("Pracownik");
            string standLabel = I2.Loc.LocalizationManager.GetTextTranslation("Stanowisko");
            go.transform.Find("Chance for the perfect part/Explanation/Worker percent").GetComponent<TextMeshProUGUI>().text = workerLabel + " " + workerAccuracy + "%";
            go.transform.Find("Chance for the perfect part/Explanation/Stand percent").GetComponent<TextMeshProUGUI>().text = standLabel + " " + accuracy + "%";
            go.transform.Find("Chance for the perfect part/Explanation/Sum").GetComponent<Text>().text = "= " + accuracySum + "%";
            // All three sliders are fractions of 100%. With stand 30, worker 20 and an upgrade
            // bonus of 5, they read 0.3, 0.5 and 0.55.
            go.transform.Find("Chance for the perfect part/Progressbar stand").GetComponent<Slider>().value = (float)accuracy / maxPercent;
            go.transform.Find("Chance for the perfect part/Progressbar stand and worker").GetComponent<Slider>().value = (float)accuracySum / maxPercent;
            go.transform.Find("Chance for the perfect part/Handle").GetComponent<Slider>().value = (float)(accuracySum + stand.accuracyAddedAfterUpgrade) / maxPercent;
            // The bonus label is left empty at max level.
            go.transform.Find("Chance for the perfect part/Added percent").GetComponent<Text>().text = (isMaxLevel ? string.Empty : ("+" + stand.accuracyAddedAfterUpgrade + "%"));
            // Durability is shown as durablityMin over durablityMinMaximumValue. The span text
            // shows the raw value.
            go.transform.Find("Work station inspection/Progressbar").GetComponent<Slider>().value = (float)stand.durablityMin / (float)stand.durablityMinMaximumValue;
            go.transform.Find("Work station inspection/Progressbar/Fill Area/Fill/Span").GetComponent<Text>().text = stand.durablityMin.ToString();
            Slider inspectionHandle = go.transform.Find("Work station inspection/Handle").GetComponent<Slider>();
            // The handle previews durability after the upgrade. At max level there is no next
            // upgrade, so the handle is hidden instead.
            if (!isMaxLevel)
            {
                inspectionHandle.value = (float)(stand.durablityMin + stand.durabilityMinAddedAfterUpgrade) / stand.durablityMinMaximumValue;
            }
            else
            {
                inspectionHandle.gameObject.SetActive(value: false);
            }
            go.transform.Find("Work station inspection/Added span").GetComponent<Text>().text = (isMaxLevel ? string.Empty : ("+" + stand.durabilityMinAddedAfterUpgrade));
            // At max level only the translated level word and level + 1 are shown. Otherwise the
            // upgrade-time label comes first and the time for level + 1 comes last.
            go.transform.Find("Upgrade time").GetComponent<TextMeshProUGUI>().text = ((isMaxLevel ? string.Empty : (I2.Loc.LocalizationManager.GetTextTranslation("Czas modernizacji") + " ")) + I2.Loc.LocalizationManager.GetTextTranslation("poziom") + " " + (stand.level + 1) + (isMaxLevel ? string.Empty : (": " + DisplayedLeftTime.WithSquareBrackets(Singleton<UpgradeTimeAndPrice>.Instance.GetStandUpgradeTime(stand.level + 1)))));
            // The price for level + 1 is stored on the stand as well as used locally for the label
            // and the PayButton.
            long upgradingPrice = stand.upgradingPrice = Singleton<UpgradeTimeAndPrice>.Instance.GetStandUpgradePrice(stand.level + 1);
            go.transform.Find("Upgrade button/Pay").GetComponent<TextMeshProUGUI>().text = (isMaxLevel ? I2.Loc.LocalizationManager.GetTextTranslation("MAX") : (I2.Loc.LocalizationManager.GetTextTranslation("Ulepsz") + " " + DisplayedAmount.GetDisplayedAmount(upgradingPrice) + " " + Sprites.moneySprite));
            Button upgradeButton = go.transform.Find("Upgrade button").GetComponent<Button>();
            // The listener and PayButton are attached only below max level.
            if (!isMaxLevel)
            {
                upgradeButton.onClick.AddListener(delegate
                {
                    // Closes the upgrade panel before starting the upgrade.
                    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.UpgradeStand);
                    stand.StartUpgrading();
                });
                stand.payButton = upgradeButton.gameObject.AddComponent<PayButton>();
                stand.payButton.SetTypeAndPrice(PayButtonType.Money, upgradingPrice);
            }
            else
            {
                // At max level the button shows the MAX label and is disabled, with no click
                // action or PayButton.
                upgradeButton.interactable = false;
            }
        }
    }
}
