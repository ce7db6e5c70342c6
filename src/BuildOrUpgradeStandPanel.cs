using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class BuildOrUpgradeStandPanel : MonoBehaviour
{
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
        PanelManager.Instance.ShowPanel(base.gameObject, "Stanowisko - " + stand.standName, Background.Black91, (standPanel != 0) ? Panel.UpgradeStand : Panel.BuildStand, true, Direction.Left, delegate(GameObject obj)
        {
            if (standPanel == StandPanel.Build && stand.IsFirstStand())
            {
                Tutorial.Instance.DisableButton(PanelManager.Instance.GetCloseButton(Panel.BuildStand), true);
            }
            if (standPanel == StandPanel.Build)
            {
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
        bool flag = stand.level >= stand.maxLevel - 1;
        int index = (standPanel == StandPanel.Build) ? 0 : (stand.level + 1);
        go.transform.Find("Frame/Stand").GetComponent<Image>().sprite = Resources.LoadAll<Sprite>("Sprites/Stands/stand " + stand.number)[index - (flag ? 1u : 0u)];
        go.transform.Find("Content of description").GetComponent<TextMeshProUGUI>().text = I2.Loc.LocalizationManager.GetTextTranslation(stand.description);
        if (standPanel == StandPanel.Build)
        {
            go.transform.Find("Construction time").GetComponent<TextMeshProUGUI>().text = I2.Loc.LocalizationManager.GetTextTranslation("Czas budowy") + " " + DisplayedLeftTime.WithSquareBrackets(stand.finalBuildingTimeInSeconds);
            int buildingPrice = stand.buildingPrice;
            go.transform.Find("Construct button/Pay").GetComponent<TextMeshProUGUI>().text = I2.Loc.LocalizationManager.GetTextTranslation("Wybuduj") + " " + DisplayedAmount.GetDisplayedAmount(buildingPrice) + " " + Sprites.moneySprite;
            Button component = go.transform.Find("Construct button").GetComponent<Button>();
            component.onClick.AddListener(delegate
            {
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.BuildStand);
                stand.StartBuilding();
                if (stand.IsFirstStand())
                {
                    Singleton<Tutorial>.Instance.TryToHide(TutorialStep.BuildButton);
                }
            });
            stand.payButton = component.gameObject.AddComponent<PayButton>();
            stand.payButton.SetTypeAndPrice(PayButtonType.Money, buildingPrice);
        }
        else
        {
            int workerAccuracy = (stand.worker == null) ? 0 : stand.worker.characteristics.accuracy;
            int accuracy = stand.GetAccuracy();
            int accuracySum = workerAccuracy + accuracy;
            int num3 = 100;
            string arg = I2.Loc.LocalizationManager.GetTextTranslation("Pracownik");
            string arg2 = I2.Loc.LocalizationManager.GetTextTranslation("Stanowisko");
            go.transform.Find("Chance for the perfect part/Explanation/Worker percent").GetComponent<TextMeshProUGUI>().text = arg + " " + workerAccuracy + "%";
            go.transform.Find("Chance for the perfect part/Explanation/Stand percent").GetComponent<TextMeshProUGUI>().text = arg2 + " " + accuracy + "%";
            go.transform.Find("Chance for the perfect part/Explanation/Sum").GetComponent<Text>().text = "= " + accuracySum + "%";
            go.transform.Find("Chance for the perfect part/Progressbar stand").GetComponent<Slider>().value = (float)accuracy / (float)num3;
            go.transform.Find("Chance for the perfect part/Progressbar stand and worker").GetComponent<Slider>().value = (float)accuracySum / num3;
            go.transform.Find("Chance for the perfect part/Handle").GetComponent<Slider>().value = (float)(accuracySum + stand.accuracyAddedAfterUpgrade) / num3;
            go.transform.Find("Chance for the perfect part/Added percent").GetComponent<Text>().text = (flag ? string.Empty : ("+" + stand.accuracyAddedAfterUpgrade + "%"));
            go.transform.Find("Work station inspection/Progressbar").GetComponent<Slider>().value = (float)stand.durablityMin / (float)stand.durablityMinMaximumValue;
            go.transform.Find("Work station inspection/Progressbar/Fill Area/Fill/Span").GetComponent<Text>().text = stand.durablityMin.ToString();
            Slider component2 = go.transform.Find("Work station inspection/Handle").GetComponent<Slider>();
            if (!flag)
            {
                component2.value = (float)(stand.durablityMin + stand.durabilityMinAddedAfterUpgrade) / (float)stand.durablityMinMaximumValue;
            }
            else
            {
                component2.gameObject.SetActive(value: false);
            }
            go.transform.Find("Work station inspection/Added span").GetComponent<Text>().text = (flag ? string.Empty : ("+" + stand.durabilityMinAddedAfterUpgrade));
            go.transform.Find("Upgrade time").GetComponent<TextMeshProUGUI>().text = ((flag ? string.Empty : (I2.Loc.LocalizationManager.GetTextTranslation("Czas modernizacji") + " ")) + I2.Loc.LocalizationManager.GetTextTranslation("poziom") + " " + (stand.level + 1) + (flag ? string.Empty : (": " + DisplayedLeftTime.WithSquareBrackets(Singleton<UpgradeTimeAndPrice>.Instance.GetStandUpgradeTime(stand.level + 1)))));
            long num4 = stand.upgradingPrice = Singleton<UpgradeTimeAndPrice>.Instance.GetStandUpgradePrice(stand.level + 1);
            go.transform.Find("Upgrade button/Pay").GetComponent<TextMeshProUGUI>().text = (flag ? I2.Loc.LocalizationManager.GetTextTranslation("MAX") : (I2.Loc.LocalizationManager.GetTextTranslation("Ulepsz") + " " + DisplayedAmount.GetDisplayedAmount(num4) + " " + Sprites.moneySprite));
            Button component3 = go.transform.Find("Upgrade button").GetComponent<Button>();
            if (!flag)
            {
                component3.onClick.AddListener(delegate
                {
                    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.UpgradeStand);
                    stand.StartUpgrading();
                });
                stand.payButton = component3.gameObject.AddComponent<PayButton>();
                stand.payButton.SetTypeAndPrice(PayButtonType.Money, num4);
            }
            else
            {
                component3.interactable = false;
            }
        }
    }
}
