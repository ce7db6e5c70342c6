/*
 * Shows the upgrade panel for either the parking lot or the storehouse, depending on which public
 * entry point set the building type. The panel manager builds the panel and calls back once it
 * exists; that callback fills the panel from the matching building singleton and its era capacity
 * table. For both buildings the panel shows a capacity bar between two era thresholds, a handle
 * marking the capacity after the upgrade, the upgrade time, and a pay button. At the last level
 * the handle is hidden, the bar is full and the button is disabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class UpgradeParkingOrStorehouse : MonoBehaviour
{
    /// <summary>
    /// Set by the two entry points before the panel opens, and read later by the panel callback and
    /// by the progress bar bounds, so it must not change while a panel is open.
    /// </summary>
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

    /// <summary>
    /// Calling this directly reuses whichever building type was chosen last; it starts as Parking,
    /// the enum default, if neither entry point has run.
    /// </summary>
    public void ShowPanel()
    {
        // The callback after the panel object fills its contents and may show the upgrade-button
        // tutorial step. The other lambda hides that step again; the panel manager decides when
        // each lambda runs.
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

    /// <summary>
    /// Writes every widget in the two branches the same way: the thumbnail, the description, the
    /// bar and handle, the capacity labels, the time, the price and the button. Parking returns
    /// early, and the storehouse branch runs otherwise.
    /// </summary>
    private void InformationInPanel(GameObject panelObject)
    {
        if (buildingType == UpgradeBuildingType.Parking)
        {
            // Levels count from zero, so with a maxLevel of 5 the highest level is 4, and the
            // panel shows it as "5".
            bool isParkingAtMaxLevel = Singleton<Parking>.Instance.level >= Singleton<Parking>.Instance.maxLevel - 1;
            // The sprite index comes from the appearance level for level + 2, minus 2, and one
            // lower at the top level. If the appearance method returns 5, the index is 3, or 2 at
            // max level.
            panelObject.transform.Find("Frame/Stand").GetComponent<Image>().sprite = Resources.LoadAll<Sprite>("Sprites/Parking/Thumbnails of parkings")[Singleton<Parking>.Instance.appearance.GetParkingAppearanceLevel(Singleton<Parking>.Instance.level + 2) - 2 - (isParkingAtMaxLevel ? 1 : 0)];
            panelObject.transform.Find("Content of description").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Są tu parkowane wszystkie wyprodukowane pojazdy, które zjechały z twojej linii produkcyjnej.");
            // Below max level the bar spans the current era, from the previous threshold to the
            // next one. At max level it spans 0 to the current count, so the bar reads exactly 1.
            int progressbarMaxSpots = (!isParkingAtMaxLevel) ? GetMaxCapacityInProgressbar(lowerBound: false) : Singleton<Parking>.Instance.parkingSpotsNumber;
            int progressbarMinSpots = (!isParkingAtMaxLevel) ? GetMaxCapacityInProgressbar(lowerBound: true) : 0;
            int spotsAboveMin = Singleton<Parking>.Instance.parkingSpotsNumber - progressbarMinSpots;
            int progressbarSpotsRange = progressbarMaxSpots - progressbarMinSpots;
            // Example: with thresholds 250 and 500 and 300 spots, the value is (300 - 250) / 250 =
            // 0.2.
            panelObject.transform.Find("Progressbar").GetComponent<Slider>().value = (float)spotsAboveMin / progressbarSpotsRange;
            Slider parkingHandle = panelObject.transform.Find("Handle").GetComponent<Slider>();
            if (!isParkingAtMaxLevel)
            {
                // The handle marks the position after the upgrade. Continuing the example with 25
                // added spots, it sits at (50 + 25) / 250 = 0.3.
                parkingHandle.value = (float)(spotsAboveMin + Singleton<Parking>.Instance.spotsAddedAfterEachUpgrade) / progressbarSpotsRange;
            }
            else
            {
                parkingHandle.gameObject.SetActive(false);
            }
            panelObject.transform.Find("Progressbar/Fill Area/Fill/Current parking capacity").GetComponent<Text>().text = Singleton<Parking>.Instance.parkingSpotsNumber.ToString();
            panelObject.transform.Find("Added parking capacity").GetComponent<Text>().text = ((!isParkingAtMaxLevel) ? ("+" + Singleton<Parking>.Instance.spotsAddedAfterEachUpgrade.ToString()) : string.Empty);
            TextMeshProUGUI parkingUpgradeTimeText = panelObject.transform.Find("Upgrade time").GetComponent<TextMeshProUGUI>();
            // Below max level this builds the upgrade-time label, the level number and the
            // bracketed time for the next level. At max level only the level label and number
            // remain.
            parkingUpgradeTimeText.text = ((!isParkingAtMaxLevel) ? (LocalizationManager.GetTextTranslation("Czas modernizacji") + " ") : string.Empty)
                + LocalizationManager.GetTextTranslation("poziom") + " "
                + (Singleton<Parking>.Instance.level + 1).ToString()
                + ((!isParkingAtMaxLevel) ? (": " + DisplayedLeftTime.WithSquareBrackets(Singleton<UpgradeTimeAndPrice>.Instance.GetParkingAndStorehouseUpgradeTime(Singleton<Parking>.Instance.level + 1))) : string.Empty);
            // The price for the next level is stored on the building and also passed to the pay
            // button below.
            Singleton<Parking>.Instance.upgradingPrice = Singleton<UpgradeTimeAndPrice>.Instance.GetParkingAndStorehouseUpgradePrice(Singleton<Parking>.Instance.level + 1);
            TextMeshProUGUI parkingPayText = panelObject.transform.Find("Upgrade button/Pay").GetComponent<TextMeshProUGUI>();
            string parkingPayCaption;
            if (!isParkingAtMaxLevel)
            {
                parkingPayCaption = LocalizationManager.GetTextTranslation("Ulepsz") + " " + DisplayedAmount.GetDisplayedAmount(Singleton<Parking>.Instance.upgradingPrice) + " " + Sprites.moneySprite;
            }
            else
            {
                parkingPayCaption = LocalizationManager.GetTermTranslation("MAX", true, 0, true, false, null, null);
            }
            parkingPayText.text = parkingPayCaption;
            Button button = panelObject.transform.Find("Upgrade button").GetComponent<Button>();
            if (!isParkingAtMaxLevel)
            {
                // The click closes this panel before the upgrade starts.
                button.onClick.AddListener(() =>
                {
                    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.UpgradeParking);
                    Singleton<Parking>.Instance.StartUpgrading();
                });
                // The pay button is added at runtime with the same money price that the caption
                // displays.
                button.gameObject.AddComponent<PayButton>().SetTypeAndPrice(PayButtonType.Money, Singleton<Parking>.Instance.upgradingPrice);
            }
            else
            {
                button.interactable = false;
            }
            return;
        }
        // The storehouse uses the same max-level rule as parking: its level must reach maxLevel -
        // 1.
        bool isStorehouseAtMaxLevel = Singleton<Storehouse>.Instance.level >= Singleton<Storehouse>.Instance.maxLevel - 1;
        // The storehouse picture comes from its appearance object for level + 1. At max level it
        // uses the current level's sprite.
        panelObject.transform.Find("Frame/Stand").GetComponent<Image>().sprite = Singleton<Storehouse>.Instance.appearance.GetStorehouseSprite(Singleton<Storehouse>.Instance.level + 1 - (isStorehouseAtMaxLevel ? 1 : 0));
        panelObject.transform.Find("Content of description").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Składowane są tu wszystkie surowce, które będą potrzebne do produkcji podzespołów pojazdu.");
        int progressbarMaxCapacity = (!isStorehouseAtMaxLevel) ? GetMaxCapacityInProgressbar(lowerBound: false) : Singleton<Storehouse>.Instance.capacity;
        int progressbarMinCapacity = (!isStorehouseAtMaxLevel) ? GetMaxCapacityInProgressbar(lowerBound: true) : 0;
        int capacityAboveMin = Singleton<Storehouse>.Instance.capacity - progressbarMinCapacity;
        int progressbarCapacityRange = progressbarMaxCapacity - progressbarMinCapacity;
        panelObject.transform.Find("Progressbar").GetComponent<Slider>().value = (float)capacityAboveMin / progressbarCapacityRange;
        // The added capacity depends on the current level, unlike parking's fixed per-upgrade
        // amount. It drives both the handle and the "+N" label.
        int addedCapacity = Singleton<Storehouse>.Instance.GetAddedCapacity(Singleton<Storehouse>.Instance.level);
        Slider storehouseHandle = panelObject.transform.Find("Handle").GetComponent<Slider>();
        if (!isStorehouseAtMaxLevel)
        {
            storehouseHandle.value = (float)(capacityAboveMin + addedCapacity) / progressbarCapacityRange;
        }
        else
        {
            storehouseHandle.gameObject.SetActive(false);
        }
        // The label reads GetCapacity(), while the bar math above reads the capacity field.
        panelObject.transform.Find("Progressbar/Fill Area/Fill/Current storehouse capacity").GetComponent<Text>().text = Singleton<Storehouse>.Instance.GetCapacity().ToString();
        panelObject.transform.Find("Added storehouse capacity").GetComponent<Text>().text = (isStorehouseAtMaxLevel ? string.Empty : ("+" + addedCapacity.ToString()));
        TextMeshProUGUI storehouseUpgradeTimeText = panelObject.transform.Find("Upgrade time").GetComponent<TextMeshProUGUI>();
        storehouseUpgradeTimeText.text = ((!isStorehouseAtMaxLevel) ? (LocalizationManager.GetTextTranslation("Czas modernizacji") + " ") : string.Empty)
            + LocalizationManager.GetTextTranslation("poziom") + " "
            + (Singleton<Storehouse>.Instance.level + 1).ToString()
            + ((!isStorehouseAtMaxLevel) ? (": " + DisplayedLeftTime.WithSquareBrackets(Singleton<UpgradeTimeAndPrice>.Instance.GetParkingAndStorehouseUpgradeTime(Singleton<Storehouse>.Instance.level + 1))) : string.Empty);
        Singleton<Storehouse>.Instance.upgradingPrice = Singleton<UpgradeTimeAndPrice>.Instance.GetParkingAndStorehouseUpgradePrice(Singleton<Storehouse>.Instance.level + 1);
        TextMeshProUGUI storehousePayText = panelObject.transform.Find("Upgrade button/Pay").GetComponent<TextMeshProUGUI>();
        string storehousePayCaption;
        if (!isStorehouseAtMaxLevel)
        {
            storehousePayCaption = LocalizationManager.GetTextTranslation("Ulepsz") + " " + DisplayedAmount.GetDisplayedAmount(Singleton<Storehouse>.Instance.upgradingPrice) + " " + Sprites.moneySprite;
        }
        else
        {
            storehousePayCaption = LocalizationManager.GetTextTranslation("MAX");
        }
        storehousePayText.text = storehousePayCaption;
        Button button2 = panelObject.transform.Find("Upgrade button").GetComponent<Button>();
        if (!isStorehouseAtMaxLevel)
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

    /// <summary>
    /// Scans the era threshold list for the first entry above the current count. With lowerBound
    /// false it returns that entry; with lowerBound true it returns the entry before it. Example:
    /// with thresholds [100, 250, 500] and a count of 300, the loop stops at index 2, so the upper
    /// bound is 500 and the lower bound is 250.
    /// </summary>
    private int GetMaxCapacityInProgressbar(bool lowerBound)
    {
        int num = 0;
        if (buildingType == UpgradeBuildingType.Storehouse)
        {
            // Because the test is >=, a count equal to a threshold moves on to the next era. A
            // count of exactly 250 gives the bounds 250 and 500.
            while (Singleton<Storehouse>.Instance.capacity >= Singleton<Storehouse>.Instance.maxCapacitiesOnEraChange[num])
            {
                num++;
            }
            // The lower bound reads index num - 1, so it assumes the count has already passed the
            // first threshold.
            return Singleton<Storehouse>.Instance.maxCapacitiesOnEraChange[num - (lowerBound ? 1 : 0)];
        }
        while (Singleton<Parking>.Instance.parkingSpotsNumber >= Singleton<Parking>.Instance.maxCapacitiesOnEraChange[num])
        {
            num++;
        }
        return Singleton<Parking>.Instance.maxCapacitiesOnEraChange[num - (lowerBound ? 1 : 0)];
    }
}
