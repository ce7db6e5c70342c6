/*
 * Keeps Inspector-assigned references for a car production screen and switches what that screen
 * shows. The four tab methods each set the "pressed" Animator flag on one button, clear it on the
 * other three, and activate only the matching panel, so one tab shows after any call.
 * ShowMinibusImages copies the first eight sprites onto stands and display boxes with the same
 * index. ShowAllListOfEventPanel resets two parallel lists of event windows, and two getters
 * return single windows from those lists by index. The class is partial, and
 * Singleton<ProductionPanel> is its base.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class ProductionPanel : Singleton<ProductionPanel>
{
    public TextMeshProUGUI PointsValueText;
    public List<GameObject> allCarPanels = new List<GameObject>();
    public GameObject showAllPanelsButton;
    public GameObject hideAllPanelsButton;
    public bool allCarsPanelIsShowed = false;

    public GameObject invitionToCompanyWindow;
    public TextMeshProUGUI invitionToCompanyWindowText;



    public GameObject panelCarProduction;
    public GameObject PanelCarValue;
    public GameObject PanelNumberOfCarInProduction;
    public GameObject DescriptionOfCarPanel;
    public GameObject TimeOfConstructionOfCarPanel;

    public GameObject ButtonCarProduction;
    public GameObject ButtonCarValue;
    public GameObject ButtonNumberOfCarInProduction;
    public GameObject ButtonCarConstructionTime;

    public List<GameObject> panelsWithInformationAboutCar = new List<GameObject>();

    public GameObject allCarsScreen;
    public GameObject UpgradesOfCarScreen;

    public List<Sprite> allCarSprites;

    public GameObject carImageStand;

    public GameObject carImageDisplayBox;

    /// <summary>
    /// Paired by index with allCarSprites: the sprite at index i goes to stand i and display i.
    /// ShowMinibusImages reads indices 0 to 7, so each list needs at least eight entries.
    /// </summary>
    public List<GameObject> carImageStands;
    public List<GameObject> carImageDisplays;

    public GameObject carDisplayBox;

    public GameObject panelBuilingOrUpagradingCarStands;
    public Animator panelBuilingOrUpagradingCarStandsAnimator;


    public GameObject changeLanguageButton;

    public List<GameObject> upgradeOfCarValueIconContainers = new List<GameObject>();

    /// <summary>
    /// Writes eight hard-coded index pairs. For example, allCarSprites[3] goes onto the
    /// "carPlaceholder1" child of carImageStands[3] and onto the "Display box/Car make/bg"
    /// descendant of carImageDisplays[3]. Transform.Find resolves these names relative to each
    /// object. A missing child makes Find return null, and the chained call then throws
    /// NullReferenceException. A list with fewer than eight entries throws
    /// ArgumentOutOfRangeException before the later pairs are set.
    /// </summary>
    public void ShowMinibusImages()
    {
        carImageStands[0].transform.Find("carPlaceholder1").gameObject.GetComponent<Image>().sprite = allCarSprites[0];
        carImageDisplays[0].transform.Find("Display box/Car make/bg").gameObject.GetComponent<Image>().sprite = allCarSprites[0];

        carImageStands[1].transform.Find("carPlaceholder1").gameObject.GetComponent<Image>().sprite = allCarSprites[1];
        carImageDisplays[1].transform.Find("Display box/Car make/bg").gameObject.GetComponent<Image>().sprite = allCarSprites[1];

        carImageStands[2].transform.Find("carPlaceholder1").gameObject.GetComponent<Image>().sprite = allCarSprites[2];
        carImageDisplays[2].transform.Find("Display box/Car make/bg").gameObject.GetComponent<Image>().sprite = allCarSprites[2];

        carImageStands[3].transform.Find("carPlaceholder1").gameObject.GetComponent<Image>().sprite = allCarSprites[3];
        carImageDisplays[3].transform.Find("Display box/Car make/bg").gameObject.GetComponent<Image>().sprite = allCarSprites[3];

        carImageStands[4].transform.Find("carPlaceholder1").gameObject.GetComponent<Image>().sprite = allCarSprites[4];
        carImageDisplays[4].transform.Find("Display box/Car make/bg").gameObject.GetComponent<Image>().sprite = allCarSprites[4];

        carImageStands[5].transform.Find("carPlaceholder1").gameObject.GetComponent<Image>().sprite = allCarSprites[5];
        carImageDisplays[5].transform.Find("Display box/Car make/bg").gameObject.GetComponent<Image>().sprite = allCarSprites[5];

        carImageStands[6].transform.Find("carPlaceholder1").gameObject.GetComponent<Image>().sprite = allCarSprites[6];
        carImageDisplays[6].transform.Find("Display box/Car make/bg").gameObject.GetComponent<Image>().sprite = allCarSprites[6];

        carImageStands[7].transform.Find("carPlaceholder1").gameObject.GetComponent<Image>().sprite = allCarSprites[7];
        carImageDisplays[7].transform.Find("Display box/Car make/bg").gameObject.GetComponent<Image>().sprite = allCarSprites[7];
    }

    public GameObject listOfCarsForBuy;

    /// <summary>
    /// ContextMenu adds this method to the component's Inspector menu, so it can run without
    /// play-mode input. The other three tab methods repeat this pattern, each with a different
    /// selected index.
    /// </summary>
    [ContextMenu("ShowProductionPanel")]
    public void ShowProductionPanel()
    {
        // GetComponent runs on every call, so each of the four buttons must carry an Animator, or
        // the chain throws. Setting all four flags, not just the new one, clears whichever tab was
        // pressed before.
        ButtonCarProduction.gameObject.GetComponent<Animator>().SetBool("pressed", true);
        ButtonCarValue.gameObject.GetComponent<Animator>().SetBool("pressed", false);
        ButtonNumberOfCarInProduction.gameObject.GetComponent<Animator>().SetBool("pressed", false);
        ButtonCarConstructionTime.gameObject.GetComponent<Animator>().SetBool("pressed", false);


        // Only these four panels are toggled. DescriptionOfCarPanel keeps whatever active state it
        // already had.
        panelCarProduction.SetActive(true);
        PanelCarValue.SetActive(false);
        PanelNumberOfCarInProduction.SetActive(false);
        TimeOfConstructionOfCarPanel.SetActive(false);
    }

    /// <summary>
    /// Same as ShowProductionPanel, but the car value button and panel are the ones enabled.
    /// </summary>
    [ContextMenu("ShowCarValuePanel")]
    public void ShowCarValuePanel()
    {
        ButtonCarProduction.gameObject.GetComponent<Animator>().SetBool("pressed", false);
        ButtonCarValue.gameObject.GetComponent<Animator>().SetBool("pressed", true);
        ButtonNumberOfCarInProduction.gameObject.GetComponent<Animator>().SetBool("pressed", false);
        ButtonCarConstructionTime.gameObject.GetComponent<Animator>().SetBool("pressed", false);


        panelCarProduction.SetActive(false);
        PanelCarValue.SetActive(true);
        PanelNumberOfCarInProduction.SetActive(false);
        TimeOfConstructionOfCarPanel.SetActive(false);
    }

    /// <summary>
    /// Same pattern, but the number-in-production button and panel are the ones enabled.
    /// </summary>
    [ContextMenu("ShowPanelAboutNumberOfCarInProduction")]
    public void ShowPanelAboutNumberOfCarInProduction()
    {
        ButtonCarProduction.gameObject.GetComponent<Animator>().SetBool("pressed", false);
        ButtonCarValue.gameObject.GetComponent<Animator>().SetBool("pressed", false);
        ButtonNumberOfCarInProduction.gameObject.GetComponent<Animator>().SetBool("pressed", true);
        ButtonCarConstructionTime.gameObject.GetComponent<Animator>().SetBool("pressed", false);


        panelCarProduction.SetActive(false);
        PanelCarValue.SetActive(false);
        PanelNumberOfCarInProduction.SetActive(true);
        TimeOfConstructionOfCarPanel.SetActive(false);
    }

    /// <summary>
    /// Same pattern, but the construction-time button and panel are the ones enabled.
    /// </summary>
    [ContextMenu("ShowPanelWithTimeOfConstructionOfCar")]
    public void ShowPanelWithTimeOfConstructionOfCar()
    {
        ButtonCarProduction.gameObject.GetComponent<Animator>().SetBool("pressed", false);
        ButtonCarValue.gameObject.GetComponent<Animator>().SetBool("pressed", false);
        ButtonNumberOfCarInProduction.gameObject.GetComponent<Animator>().SetBool("pressed", false);
        ButtonCarConstructionTime.gameObject.GetComponent<Animator>().SetBool("pressed", true);


        panelCarProduction.SetActive(false);
        PanelCarValue.SetActive(false);
        PanelNumberOfCarInProduction.SetActive(false);
        TimeOfConstructionOfCarPanel.SetActive(true);
    }

    public GameObject allCarsButton;
    public GameObject upgradesOfCarButton;
    public GameObject upgradesOfCarConstructionButton;

    /// <summary>
    /// Resets both event lists to an unselected look. The two lists use different Animator
    /// parameters on their "redGlow" child: a bool "enableIcon" for the list-of-events copies, and
    /// an integer "state" set to 1 for eventWindows. Every Transform in either list needs an
    /// Animator and a "redGlow" child that has one.
    /// </summary>
    [ContextMenu("ShowAllListOfEventPanel")]
    public void ShowAllListOfEventPanel()
    {
        foreach (Transform t in eventWindowsInListOfEvents)
        {
            t.gameObject.GetComponent<Animator>().SetBool("pressed", false);
            t.transform.Find("redGlow").gameObject.GetComponent<Animator>().SetBool("enableIcon", false);
        }


        foreach (Transform t in eventWindows)
        {
            t.gameObject.GetComponent<Animator>().SetBool("pressed", false);
            t.transform.Find("redGlow").gameObject.GetComponent<Animator>().SetInteger("state", 1);

        }
    }

    public List<Transform> eventWindows;
    public List<Transform> eventWindowsInListOfEvents;

    /// <summary>
    /// Zero-based lookup with no bounds check: an index outside 0..Count-1 throws
    /// ArgumentOutOfRangeException. Uses the same indices as eventWindowsInListOfEvents through its
    /// own getter.
    /// </summary>
    public Transform GetEventWindow(int number)
    {
        return eventWindows[number];
    }

    /// <summary>
    /// Same lookup on the list-of-events copies, so the same index reaches the matching entry if
    /// both lists are ordered alike.
    /// </summary>
    public Transform GetEventWindowInListOfEvents(int number)
    {
        return eventWindowsInListOfEvents[number];
    }
}
