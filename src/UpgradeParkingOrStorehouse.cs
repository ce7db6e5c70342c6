using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class UpgradeParkingOrStorehouse : MonoBehaviour
{
    private UpgradeBuildingType buildingType;

    public void ShowUpgradeParkingPanel()
    {
        buildingType = UpgradeBuildingType.Parking;
        ShowPanel();
    }

    public void ShowUpgradeStorehousePanel()
    {
        buildingType = UpgradeBuildingType.Storehouse;
        ShowPanel();
    }

    public void ShowPanel()
    {
        Singleton<PanelManager>.Instance.ShowPanel(
            base.gameObject,
            buildingType == UpgradeBuildingType.Parking ? "Parking" : "Magazyn",
            Background.Dark,
            buildingType == UpgradeBuildingType.Parking ? Panel.UpgradeParking : Panel.UpgradeStorehouse,
            true,
            Direction.Left,
            panelObject =>
            {
                InformationInPanel(panelObject);
                Singleton<Tutorial>.Instance.TryToShow(TutorialStep.UpgradeButton, null, 0f);
            },
            null,
            null,
            null,
            () => Singleton<Tutorial>.Instance.TryToHide(TutorialStep.UpgradeButton),
            false,
            false);
    }

    private void InformationInPanel(GameObject panelObject)
    {
        if (buildingType == UpgradeBuildingType.Parking)
        {
            bool flag = Singleton<Parking>.Instance.level >= Singleton<Parking>.Instance.maxLevel - 1;
            panelObject.transform.Find("Frame/Stand").GetComponent<Image>().sprite = Resources.LoadAll<Sprite>("Sprites/Parking/Thumbnails of parkings")[Singleton<Parking>.Instance.appearance.GetParkingAppearanceLevel(Singleton<Parking>.Instance.level + 2) - 2 - (flag ? 1 : 0)];
            panelObject.transform.Find("Content of description").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Są tu parkowane wszystkie wyprodukowane pojazdy, które zjechały z twojej linii produkcyjnej.");
            int num = (!flag) ? GetMaxCapacityInProgressbar(lowerBound: false) : Singleton<Parking>.Instance.parkingSpotsNumber;
            int num2 = (!flag) ? GetMaxCapacityInProgressbar(lowerBound: true) : 0;
            int num3 = Singleton<Parking>.Instance.parkingSpotsNumber - num2;
            int num4 = num - num2;
            panelObject.transform.Find("Progressbar").GetComponent<Slider>().value = (float)num3 / (float)num4;
            Slider slider = panelObject.transform.Find("Handle").GetComponent<Slider>();
            if (!flag)
            {
                slider.value = (float)(num3 + Singleton<Parking>.Instance.spotsAddedAfterEachUpgrade) / (float)num4;
            }
            else
            {
                slider.gameObject.SetActive(false);
            }
            panelObject.transform.Find("Progressbar/Fill Area/Fill/Current parking capacity").GetComponent<Text>().text = Singleton<Parking>.Instance.parkingSpotsNumber.ToString();
            panelObject.transform.Find("Added parking capacity").GetComponent<Text>().text = ((!flag) ? ("+" + Singleton<Parking>.Instance.spotsAddedAfterEachUpgrade.ToString()) : string.Empty);
            TextMeshProUGUI textMeshProUGUI = panelObject.transform.Find("Upgrade time").GetComponent<TextMeshProUGUI>();
            textMeshProUGUI.text = ((!flag) ? (LocalizationManager.GetTextTranslation("Czas modernizacji") + " ") : string.Empty)
                + LocalizationManager.GetTextTranslation("poziom") + " "
                + (Singleton<Parking>.Instance.level + 1).ToString()
                + ((!flag) ? (": " + DisplayedLeftTime.WithSquareBrackets(Singleton<UpgradeTimeAndPrice>.Instance.GetParkingAndStorehouseUpgradeTime(Singleton<Parking>.Instance.level + 1))) : string.Empty);
            Singleton<Parking>.Instance.upgradingPrice = Singleton<UpgradeTimeAndPrice>.Instance.GetParkingAndStorehouseUpgradePrice(Singleton<Parking>.Instance.level + 1);
            TextMeshProUGUI textMeshProUGUI2 = panelObject.transform.Find("Upgrade button/Pay").GetComponent<TextMeshProUGUI>();
            string text;
            if (!flag)
            {
                text = LocalizationManager.GetTextTranslation("Ulepsz") + " " + DisplayedAmount.GetDisplayedAmount(Singleton<Parking>.Instance.upgradingPrice) + " " + Sprites.moneySprite;
            }
            else
            {
                text = LocalizationManager.GetTermTranslation("MAX", true, 0, true, false, null, null);
            }
            textMeshProUGUI2.text = text;
            Button button = panelObject.transform.Find("Upgrade button").GetComponent<Button>();
            if (!flag)
            {
                button.onClick.AddListener(() =>
                {
                    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.UpgradeParking);
                    Singleton<Parking>.Instance.StartUpgrading();
                });
                button.gameObject.AddComponent<PayButton>().SetTypeAndPrice(PayButtonType.Money, Singleton<Parking>.Instance.upgradingPrice);
            }
            else
            {
                button.interactable = false;
            }
            return;
        }
        bool flag2 = Singleton<Storehouse>.Instance.level >= Singleton<Storehouse>.Instance.maxLevel - 1;
        panelObject.transform.Find("Frame/Stand").GetComponent<Image>().sprite = Singleton<Storehouse>.Instance.appearance.GetStorehouseSprite(Singleton<Storehouse>.Instance.level + 1 - (flag2 ? 1 : 0));
        panelObject.transform.Find("Content of description").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Składowane są tu wszystkie surowce, które będą potrzebne do produkcji podzespołów pojazdu.");
        int num6 = (!flag2) ? GetMaxCapacityInProgressbar(lowerBound: false) : Singleton<Storehouse>.Instance.capacity;
        int num7 = (!flag2) ? GetMaxCapacityInProgressbar(lowerBound: true) : 0;
        int num8 = Singleton<Storehouse>.Instance.capacity - num7;
        int num9 = num6 - num7;
        panelObject.transform.Find("Progressbar").GetComponent<Slider>().value = (float)num8 / (float)num9;
        int num5 = Singleton<Storehouse>.Instance.GetAddedCapacity(Singleton<Storehouse>.Instance.level);
        Slider slider2 = panelObject.transform.Find("Handle").GetComponent<Slider>();
        if (!flag2)
        {
            slider2.value = (float)(num8 + num5) / (float)num9;
        }
        else
        {
            slider2.gameObject.SetActive(false);
        }
        panelObject.transform.Find("Progressbar/Fill Area/Fill/Current storehouse capacity").GetComponent<Text>().text = Singleton<Storehouse>.Instance.GetCapacity().ToString();
        panelObject.transform.Find("Added storehouse capacity").GetComponent<Text>().text = (flag2 ? string.Empty : ("+" + num5.ToString()));
        TextMeshProUGUI textMeshProUGUI3 = panelObject.transform.Find("Upgrade time").GetComponent<TextMeshProUGUI>();
        textMeshProUGUI3.text = ((!flag2) ? (LocalizationManager.GetTextTranslation("Czas modernizacji") + " ") : string.Empty)
            + LocalizationManager.GetTextTranslation("poziom") + " "
            + (Singleton<Storehouse>.Instance.level + 1).ToString()
            + ((!flag2) ? (": " + DisplayedLeftTime.WithSquareBrackets(Singleton<UpgradeTimeAndPrice>.Instance.GetParkingAndStorehouseUpgradeTime(Singleton<Storehouse>.Instance.level + 1))) : string.Empty);
        Singleton<Storehouse>.Instance.upgradingPrice = Singleton<UpgradeTimeAndPrice>.Instance.GetParkingAndStorehouseUpgradePrice(Singleton<Storehouse>.Instance.level + 1);
        TextMeshProUGUI textMeshProUGUI4 = panelObject.transform.Find("Upgrade button/Pay").GetComponent<TextMeshProUGUI>();
        string text2;
        if (!flag2)
        {
            text2 = LocalizationManager.GetTextTranslation("Ulepsz") + " " + DisplayedAmount.GetDisplayedAmount(Singleton<Storehouse>.Instance.upgradingPrice) + " " + Sprites.moneySprite;
        }
        else
        {
            text2 = LocalizationManager.GetTextTranslation("MAX");
        }
        textMeshProUGUI4.text = text2;
        Button button2 = panelObject.transform.Find("Upgrade button").GetComponent<Button>();
        if (!flag2)
        {
            button2.onClick.AddListener(() =>
            {
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.UpgradeStorehouse);
                Singleton<Storehouse>.Instance.StartUpgrading();
            });
            button2.gameObject.AddComponent<PayButton>().SetTypeAndPrice(PayButtonType.Money, Singleton<Storehouse>.Instance.upgradingPrice);
        }
        else
        {
            button2.interactable = false;
        }
    }

    private int GetMaxCapacityInProgressbar(bool lowerBound)
    {
        int num = 0;
        if (buildingType == UpgradeBuildingType.Storehouse)
        {
            while (Singleton<Storehouse>.Instance.capacity >= Singleton<Storehouse>.Instance.maxCapacitiesOnEraChange[num])
            {
                num++;
            }
            return Singleton<Storehouse>.Instance.maxCapacitiesOnEraChange[num - (lowerBound ? 1 : 0)];
        }
        while (Singleton<Parking>.Instance.parkingSpotsNumber >= Singleton<Parking>.Instance.maxCapacitiesOnEraChange[num])
        {
            num++;
        }
        return Singleton<Parking>.Instance.maxCapacitiesOnEraChange[num - (lowerBound ? 1 : 0)];
    }
}
