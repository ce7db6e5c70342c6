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

    public List<GameObject> carImageStands;
    public List<GameObject> carImageDisplays;

    public GameObject carDisplayBox;

    public GameObject panelBuilingOrUpagradingCarStands;
    public Animator panelBuilingOrUpagradingCarStandsAnimator;


    public GameObject changeLanguageButton;

    public List<GameObject> upgradeOfCarValueIconContainers = new List<GameObject>();

    [ContextMenu("SetupActiveAllCarPanels")]
    public void SetupActiveAllCarPanels()
    {
        for (int i = 0; i < 8; i++)
        {
            if (SaveGame.instance.savingGameData.player.company.carsInProduction >= i + 1)
            {
                allCarPanels[i].SetActive(true);

            }
            else
            {
                allCarPanels[i].SetActive(false);
            }
        }
    }

    [ContextMenu("WorkersHired")]
    public void WorkersHired()
    {
        for (int i = 0; i < 8; i++)
        {
            if (Singleton<Production>.Instance.GetCarsInProduction()[i].numberOfPipsOnDisplay >= 5)
            {
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/5 pips").gameObject.SetActive(true);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/4 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/3 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/2 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/1 pip").gameObject.SetActive(false);
            }
            else if (Singleton<Production>.Instance.GetCarsInProduction()[i].numberOfPipsOnDisplay >= 4)
            {
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/4 pips").gameObject.SetActive(true);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/5 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/3 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/2 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/1 pip").gameObject.SetActive(false);
            }
            else if (Singleton<Production>.Instance.GetCarsInProduction()[i].numberOfPipsOnDisplay >= 3)
            {
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/3 pips").gameObject.SetActive(true);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/4 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/5 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/2 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/1 pip").gameObject.SetActive(false);
            }
            else if (Singleton<Production>.Instance.GetCarsInProduction()[i].numberOfPipsOnDisplay >= 2)
            {
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/2 pips").gameObject.SetActive(true);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/1 pip").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/3 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/4 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/5 pips").gameObject.SetActive(false);
            }
            else
            {
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/1 pip").gameObject.SetActive(true);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/2 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/3 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/4 pips").gameObject.SetActive(false);
                allCarPanels[i].transform.Find("objectToVisualizeWorkersHired/5 pips").gameObject.SetActive(false);
            }
        }
    }

    [ContextMenu("SetupActiveAllCarStands")]
    public void SetupActiveAllCarStands()
    {
        for (int i = 0; i < 8; i++)
        {
            if (SaveGame.instance.savingGameData.player.company.carsInProduction >= i + 1)
            {
                carImageStands[i].SetActive(true);
            }
            else
            {
                carImageStands[i].SetActive(false);
            }
        }
    }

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

    [ContextMenu("SetupActiveAllCarDisplayBoxes")]
    public void SetupActiveAllCarDisplayBoxes()
    {
        for (int i = 0; i < 8; i++)
        {
            if (SaveGame.instance.savingGameData.player.company.carsInProduction >= i + 1)
            {
                carImageDisplays[i].SetActive(true);
            }
            else
            {
                carImageDisplays[i].SetActive(false);
            }
        }
    }

    [ContextMenu("SetupCurrentCarImageStand")]
    public void SetupCurrentCarImageStand()
    {
        carImageStands[Singleton<Production>.Instance.GetCurrentCarIndex()].transform.Find("carPlaceholder1").gameObject.SetActive(true);

        carImageDisplays[Singleton<Production>.Instance.GetCurrentCarIndex()].transform.Find("Display box/Car make/bg").gameObject.SetActive(true);

    }

    [ContextMenu("ShowLastSpritePanel")]
    public void ShowLastSpritePanel()
    {
        carImageStands[Singleton<Production>.Instance.GetCurrentCarIndex() - 1].transform.Find("carPlaceholder1").gameObject.SetActive(true);
        carImageDisplays[Singleton<Production>.Instance.GetCurrentCarIndex() - 1].transform.Find("Display box/Car make/bg").gameObject.SetActive(true);
        carImageStands[Singleton<Production>.Instance.GetCurrentCarIndex()].transform.Find("carPlaceholder1").gameObject.SetActive(false);
        carImageDisplays[Singleton<Production>.Instance.GetCurrentCarIndex()].transform.Find("Display box/Car make/bg").gameObject.SetActive(false);
    }

    public GameObject listOfCarsForBuy;

    [ContextMenu("ShowProductionPanel")]
    public void ShowProductionPanel()
    {
        ButtonCarProduction.gameObject.GetComponent<Animator>().SetBool("pressed", true);
        ButtonCarValue.gameObject.GetComponent<Animator>().SetBool("pressed", false);
        ButtonNumberOfCarInProduction.gameObject.GetComponent<Animator>().SetBool("pressed", false);
        ButtonCarConstructionTime.gameObject.GetComponent<Animator>().SetBool("pressed", false);


        panelCarProduction.SetActive(true);
        PanelCarValue.SetActive(false);
        PanelNumberOfCarInProduction.SetActive(false);
        TimeOfConstructionOfCarPanel.SetActive(false);
    }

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

    [ContextMenu("ShowAllCarsPanel")]
    public void ShowAllCarsPanel(bool animated)
    {
        carDisplayBox.SetActive(false);
        allCarsScreen.SetActive(true);
        UpgradesOfCarScreen.SetActive(false);
        panelsWithInformationAboutCar[0].SetActive(true);
        panelsWithInformationAboutCar[1].SetActive(false);
        panelsWithInformationAboutCar[2].SetActive(false);
        panelsWithInformationAboutCar[3].SetActive(false);

        changeLanguageButton.SetActive(true);



        if (animated)
        {
            allCarsScreen.gameObject.GetComponent<Animator>().SetBool("hidden", false);
            UpgradesOfCarScreen.gameObject.GetComponent<Animator>().SetBool("hidden", true);
        }
        else
        {
            allCarsScreen.gameObject.GetComponent<Animator>().SetBool("hidden", false);
            UpgradesOfCarScreen.gameObject.GetComponent<Animator>().SetBool("hidden", false);
            UpgradesOfCarScreen.SetActive(false);
        }

    }

    [ContextMenu("ShowUpgradesOfCarPanel")]
    public void ShowUpgradesOfCarPanel(CarInformation _car)
    {
        carDisplayBox.SetActive(true);
        for (int i = 0; i < 8; i++)
        {
            if (Singleton<Production>.Instance.GetCarsInProduction()[i].carType == _car.carType)
            {
                carImageDisplayBox.transform.Find("Display box (pixelart melrivel)/Display box realtime animations (do destination)/car values/machine and car values/Head proper display element/Head/Design block").gameObject.GetComponent<Animator>().SetInteger("state", i + 1);
            }
        }

        carImageDisplayBox.transform.Find("Display box (pixelart melrivel)/Display box realtime animations (do destination)/car values/machine and car values/Head proper display element/Head/Design block (2)/Car value displays").gameObject.GetComponent<Animator>().SetInteger("state", _car.carValue);
        carImageDisplayBox.transform.Find("Display box (pixelart melrivel)/Display box realtime animations (do destination)/car values/machine and car values/Head proper display element/Head/Design block (2)/Project development displays").gameObject.GetComponent<Animator>().SetInteger("state", _car.projectDevelopmentLevel);
        carImageDisplayBox.transform.Find("Display box (pixelart melrivel)/Display box realtime animations (do destination)/car values/machine and car values/Head proper display element/Head/Design block (2)/Construction time displays").gameObject.GetComponent<Animator>().SetInteger("state", _car.carConstructionTimeLevel);

        for (int i = 0; i < 8; i++)
        {
            panelsWithInformationAboutCar[i].SetActive(false);
            carImageStands[i].SetActive(false);
            carImageDisplays[i].SetActive(false);
        }

        carImageStands[Singleton<Production>.Instance.GetCurrentCarIndex()].gameObject.SetActive(true);
        carImageDisplays[Singleton<Production>.Instance.GetCurrentCarIndex()].gameObject.SetActive(true);
        panelBuilingOrUpagradingCarStands.gameObject.SetActive(true);

        bool _animationStatus = panelBuilingOrUpagradingCarStandsAnimator.GetBool("isBuilding");

        if (_animationStatus == false)
        {
            panelBuilingOrUpagradingCarStandsAnimator.SetBool("isConstructisBuildingon", false);
            panelBuilingOrUpagradingCarStandsAnimator.SetBool("isUpgrading", true);
            StartCoroutine(SetupUpgradeOfCarValue());
        }
        else
        {
            panelBuilingOrUpagradingCarStandsAnimator.SetBool("isBuilding", true);
        }
    }

    public void ShowCarValuePanelSimpliest()
    {
        foreach (GameObject icon in upgradeOfCarValueIconContainers)
        {
            icon.SetActive(false);
        }

        for (int i = 0; i < SaveGame.instance.savingGameData.player.company.carQualityLevelFromCarValueLevel[Singleton<Production>.Instance.GetCurrentCarIndex()] - 1; i++)
        {
            upgradeOfCarValueIconContainers[i].SetActive(true);
        }
    }

    [ContextMenu("Press button for change language")]
    public void ShowCarValuePanelSimpliest2()
    {
        

        if (I2.Loc.LocalizationManager.CurrentLanguage == "English")
        {
            SaveGame.instance.savingGameData.setupOfDeviceData.howPlayerWantToPlayGame.language = "Indonesian";
            changeLanguageButton.transform.Find("Language").gameObject.GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTextTranslation("Świeże budżety firm");
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Indonesian")
        {
            SaveGame.instance.savingGameData.setupOfDeviceData.howPlayerWantToPlayGame.language = "German";
            changeLanguageButton.transform.Find("Language").gameObject.GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTextTranslation("Spanish/Castilian");
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "German")
        {
            SaveGame.instance.savingGameData.setupOfDeviceData.howPlayerWantToPlayGame.language = "Spanish/Castilian";
            changeLanguageButton.transform.Find("Language").gameObject.GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTextTranslation("tr");
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Spanish/Castilian")
        {
            SaveGame.instance.savingGameData.setupOfDeviceData.howPlayerWantToPlayGame.language = "French";
            changeLanguageButton.transform.Find("Language").gameObject.GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTextTranslation("Turkish");
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
        {
            SaveGame.instance.savingGameData.setupOfDeviceData.howPlayerWantToPlayGame.language = "Turkish";
            changeLanguageButton.transform.Find("Language").gameObject.GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTextTranslation("German");
        }
        else if (I2.Loc.LocalizationManager.CurrentLanguage == "Turkish")
        {
            SaveGame.instance.savingGameData.setupOfDeviceData.howPlayerWantToPlayGame.language = "English";
            changeLanguageButton.transform.Find("Language").gameObject.GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTextTranslation("Battle Balance");
        }
        I2.Loc.LocalizationManager.CurrentLanguage = SaveGame.instance.savingGameData.setupOfDeviceData.howPlayerWantToPlayGame.language;
    }

    public GameObject allCarsButton;
    public GameObject upgradesOfCarButton;
    public GameObject upgradesOfCarConstructionButton;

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

    public Transform GetEventWindow(int number)
    {
        return eventWindows[number];
    }

    public Transform GetEventWindowInListOfEvents(int number)
    {
        return eventWindowsInListOfEvents[number];
    }

    [ContextMenu("SetupUpgradeOfCarValue")]
    public void SetupUpgradeOfCarValue(int _car)
    {
        StartCoroutine(SetupUpgradeOfCarValue());
    }
}
