using UnityEngine.Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;
using I2.Loc;
using Assets.Scripts.Production_line.OfflineIncome;

public partial class ProductionPanel : Singleton<ProductionPanel>
{
    //GENERATORS
    public void ShowAllCarsPanel(bool animation)
    {
        foreach (CarInformation car in Singleton<Production>.Instance.cars)
        {
            Singleton<Production>.Instance.SetCarStatus(car);
        }

        Singleton<PanelManager>.Instance.ShowPanel(this.gameObject, "Produkcja", Background.Large, Panel.Factory, animation, Direction.Left, AllCarsPanelCreator, AllCarsPanelClose, null, null,
            delegate { Singleton<PanelManager>.Instance.ShowParticles(Panel.Factory, (int)ParticlesSizes.XLarge); }, false, false);

        StartCoroutine(Singleton<Tutorial>.Instance.TryToShowWithDelay(TutorialStep.Production));
    }

    public void ShowProductionPanel(bool animation)
    {
        foreach (CarInformation car in Singleton<Production>.Instance.cars)
        {
            Singleton<Production>.Instance.SetCarStatus(car);
        }

        Singleton<PanelManager>.Instance.ShowPanel(this.gameObject, "Produkcja", Background.Large, Panel.ListOfCarsToProduce, animation, Direction.Left, AllCarsPanelCreator, AllCarsPanelClose,
            null, null, delegate { Singleton<Audio>.Instance.PlaySound(Sound.Factory); }, true, false);

        StartCoroutine(Singleton<Tutorial>.Instance.TryToShowWithDelay(TutorialStep.Production));
    }

    private void AllCarsPanelCreator(GameObject panel)
    {
        GameObject availableContent = panel.transform.Find("ScrollView/Viewport/Content").gameObject;
        StartCoroutine(Singleton<PanelManager>.Instance.AddObjectToScrollRect(Panel.ListOfCarsToProduce, panel.transform.Find("ScrollView").GetComponent<ScrollRect>(), true, true));

        foreach (CarInformation car in Singleton<Production>.Instance.cars)
        {
            DisplayCarPanel(car, availableContent.transform.GetChild(car.id).gameObject);
        }
    }


    private void ShowUpgradesOfCarPanel(CarInformation car)
    {

        Singleton<PanelManager>.Instance.ShowPanel(this.gameObject, "Produkcja", Background.Large, Panel.UpgradesOfCar, false, null, UpgradesOfCarPanelCreator, UpgradesOfCarPanelClose);

        void UpgradesOfCarPanelCreator(GameObject panel)
        {
            Singleton<Production>.Instance.selectedCar = car;
            CarInformation department = Singleton<Production>.Instance.selectedCar;

            panel.transform.Find("Workbench/Text/Serial number").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Serial number") + ": " + Singleton<Production>.Instance.GetHumanizedCarType(car);

            long priceOfUpgrade = Singleton<Production>.Instance.GetPriceOfUpgrade(department, department.carValueLevel);
            GameObject firstModelPanel = panel.transform.Find("Workbench/Text/Workbench").gameObject;
            AddLevelDelegate function = Singleton<Production>.Instance.AddCarValueLevel;
            UpgradeOfCarValue(firstModelPanel, car.carValueLevel, LocalizationManager.GetTextTranslation("Properties of products"), LocalizationManager.GetTextTranslation("Development"), priceOfUpgrade, function);

            long priceOfUpgradeCo2 = Singleton<Production>.Instance.GetPriceOfUpgrade(department, department.projectDevelopmentLevel);
            GameObject productDevelopmentPanel = panel.transform.Find("Workbench/Text/Task form").gameObject;
            AddLevelDelegate function1 = Singleton<Production>.Instance.AddProjectDevelopmentLevel;
            UpgradeOfCarValue(productDevelopmentPanel, car.projectDevelopmentLevel, LocalizationManager.GetTextTranslation("New product form-letter"), LocalizationManager.GetTextTranslation("Product development"),
                priceOfUpgradeCo2, function1);

            long costOfUpgrade = Singleton<Production>.Instance.GetPriceOfUpgrade(department, department.carConstructionTimeLevel);
            GameObject speedOfProductionPanel = panel.transform.Find("Workbench/Text/Production speed").gameObject;
            AddLevelDelegate function2 = Singleton<Production>.Instance.AddCarConstructionTimeLevel;
            UpgradeOfCarValue(speedOfProductionPanel, car.carConstructionTimeLevel, LocalizationManager.GetTextTranslation("Production efficiency"), LocalizationManager.GetTextTranslation("Production rate"),
                costOfUpgrade, function2);


            panel.transform.Find("Workbench/Text/Default product form-letter").GetComponent<Button>().onClick.AddListener(AutoAddLevels);

            void AutoAddLevels()
            {
                department.carValueLevel = 15;
                department.projectDevelopmentLevel = 15;
                department.carConstructionTimeLevel = 15;
            }
        }

        void UpgradesOfCarPanelClose(GameObject panel)
        {
            Singleton<PanelManager>.Instance.RemoveOneFromStack(Panel.TaskSelected);
            ShowAllCarsPanel(false);
        }
    }


    private void DisplayCarPanel(CarInformation department, GameObject carPiece)
    {
        float remainingDevelopmentTime = 0;
        long priceOfDevelopment = 0;
        GameObject robotPrefab;
        GameObject toDevelopPrefab;
        GameObject isBeingCreatedPrefab;
        GameObject isCollectedPrefab;
        Initialize(department, carPiece, out robotPrefab, out toDevelopPrefab, out isBeingCreatedPrefab, out isCollectedPrefab);

        if (department.carStatus == CarStatus.TooLowPrestige)
        {
            HandleTooLowPrestige(department, robotPrefab, toDevelopPrefab, isBeingCreatedPrefab, isCollectedPrefab);
        }
        else if (department.carStatus == CarStatus.CanBeDeveloped)
        {
            HandleCanBeDeveloped(department, robotPrefab, toDevelopPrefab, isBeingCreatedPrefab, isCollectedPrefab);
        }
        else if (department.carStatus == CarStatus.Production)
        {
            HandleProduction(department, robotPrefab, toDevelopPrefab, isBeingCreatedPrefab, isCollectedPrefab);
        }
        else
        {
            HandleOtherCarStatus(department, robotPrefab, toDevelopPrefab, isBeingCreatedPrefab, isCollectedPrefab);
        }


        void Initialize(CarInformation department, GameObject carPiece, out GameObject robotPrefab, out GameObject toDevelopPrefab, out GameObject isBeingCreatedPrefab, out GameObject isCollectedPrefab)
        {
            remainingDevelopmentTime = Singleton<Production>.Instance.timeOfDevelopment[department.id] * 599;

            if (Singleton<Testing>.Instance != null && Singleton<Testing>.Instance.shorterTime == true)
            {
                remainingDevelopmentTime = 1673;
            }

            priceOfDevelopment = Convert.ToInt64(Singleton<Production>.Instance.priceOfDevelopment[department.id] * 1058);

            robotPrefab = carPiece.transform.Find("LockedCar").gameObject;
            toDevelopPrefab = carPiece.transform.Find("pt").gameObject;
            isBeingCreatedPrefab = carPiece.transform.Find("DevelopInProgress").gameObject;
            isCollectedPrefab = carPiece.transform.Find("Developed").gameObject;
        }

        void HandleTooLowPrestige(CarInformation department, GameObject robotPrefab, GameObject toDevelopPrefab, GameObject isBeingCreatedPrefab, GameObject isCollectedPrefab)
        {
            Destroy(toDevelopPrefab);
            Destroy(isBeingCreatedPrefab);
            Destroy(isCollectedPrefab);
            TextMeshProUGUI requirementDescription = robotPrefab.transform.Find("Scroll View/Viewport/Content/RequirementDescription").GetComponent<TextMeshProUGUI>();
            requirementDescription.text = LocalizationManager.GetTextTranslation("Required research level") + ": " + Singleton<Production>.Instance.prestigeRequired[department.id];
        }

        void HandleCanBeDeveloped(CarInformation department, GameObject robotPrefab, GameObject toDevelopPrefab, GameObject isBeingCreatedPrefab, GameObject isCollectedPrefab)
        {
            Destroy(robotPrefab);
            Destroy(isBeingCreatedPrefab);
            Destroy(isCollectedPrefab);

            //Set name and price
            toDevelopPrefab.transform.Find("CarName").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation(Singleton<Production>.Instance.humanizedNames[department.id]) + "class" + DisplayedLeftTime.RenderTimeToString(remainingDevelopmentTime);
            toDevelopPrefab.transform.Find("PriceForBuying").GetComponent<TextMeshProUGUI>().text = DisplayedAmount.RenderShortenValue(priceOfDevelopment) + Sprites.moneySprite;
            Button buyButton = toDevelopPrefab.transform.Find("Image/BuyButton").GetComponent<Button>();

            //Set button
            buyButton.onClick.AddListener(BuyButtonFunction);
            PayButton buyButtonComponent = buyButton.gameObject.AddComponent<PayButton>();
            buyButtonComponent.Initialize(PayButtonType.Crystals, priceOfDevelopment);
        }

        void HandleProduction(CarInformation department, GameObject robotPrefab, GameObject toDevelopPrefab, GameObject isBeingCreatedPrefab, GameObject isCollectedPrefab)
        {
            Destroy(robotPrefab);
            Destroy(toDevelopPrefab);
            Destroy(isCollectedPrefab);

            Slider timeProgressSlider = isBeingCreatedPrefab.transform.Find("TimeProgressSlider").GetComponent<Slider>();
            Text timeText = isBeingCreatedPrefab.transform.Find("TimeText").GetComponent<Text>();
            StartCoroutine(UpdateDevelopment(remainingDevelopmentTime, Singleton<Production>.Instance.GetStartOfDevelopment()[department.id], timeProgressSlider, timeText));
        }

        void HandleOtherCarStatus(CarInformation department, GameObject robotPrefab, GameObject toDevelopPrefab, GameObject isBeingCreatedPrefab, GameObject isCollectedPrefab)
        {
            Destroy(robotPrefab);
            Destroy(toDevelopPrefab);
            Destroy(isBeingCreatedPrefab);

            isCollectedPrefab.transform.Find("Image").GetComponent<Image>().sprite = Singleton<Production>.Instance.GetImageOfCar(department.id);

            GameObject productionLine = isCollectedPrefab.transform.Find("Scroll View/Viewport/Content/ProductionLine").gameObject;
            productionLine.transform.Find("ProductionLineDescription").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Production line_Description") + " " +
                Singleton<Production>.Instance.GetHumanizedCarType(department);

            List<int> input = new List<int>();
            foreach (KeyValuePair<CarParams, int> item in department.features)
            {
                if (item.Key != CarParams.ProductionCost)
                    input.Add(item.Value);
            }

            for (int i = 0; i < Singleton<Storehouse>.Instance.rawMaterials.Count; i++)
            {
                GameObject single = productionLine.transform.Find("Table").transform.GetChild(i * 1).gameObject;
                single.GetComponent<Text>().text = input[i].ToString();
            }

            TextMeshProUGUI taskDescription = isCollectedPrefab.transform.Find("Description").GetComponent<TextMeshProUGUI>();
            taskDescription.text = LocalizationManager.GetTextTranslation("Chance for the perfect part") + ": " + DisplayedAmount.RenderShortenValue(department.GetTimePrhibility()) + " X/s" + "\n"
                + LocalizationManager.GetTextTranslation("Generated profit") + ": " + DisplayedAmount.RenderShortenValue(department.GetIncome()) + Sprites.moneySprite;

            Button robot = isCollectedPrefab.transform.Find("Done").GetComponent<Button>();
            robot.onClick.AddListener(ChangeColorOfImage);

            Button discoveryButton = isCollectedPrefab.transform.Find("DiscoveredButton").GetComponent<Button>();
            if (Singleton<Production>.Instance.currentlyManufacturedCar == department)
            {
                Destroy(isCollectedPrefab.transform.Find("CarSelected").gameObject);
                discoveryButton.interactable = false;
                discoveryButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Already purchased");
            }
            else
            {
                Destroy(isCollectedPrefab.transform.Find("CarNotSelected").gameObject);
                discoveryButton.interactable = true;
                discoveryButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Buy");
                discoveryButton.onClick.AddListener(delegate { OpenCarUpgradesMenu(department); });
            }

            FlashAnimation(department.id, isCollectedPrefab);
        }


    }

    private void DisplayCarPanelForMoney(CarInformation department, GameObject carPiece)
    {
        float remainingDevelopmentTime = 0;
        long priceOfDevelopment = 0;
        GameObject robotPrefab;
        GameObject toDevelopPrefab;
        GameObject isBeingCreatedPrefab;
        GameObject isCollectedPrefab;
        Initialize(department, carPiece, out robotPrefab, out toDevelopPrefab, out isBeingCreatedPrefab, out isCollectedPrefab);

        if (department.carStatus == CarStatus.TooLowPrestige)
        {
            HandleTooLowPrestige(department, robotPrefab, toDevelopPrefab, isBeingCreatedPrefab, isCollectedPrefab);
        }
        else if (department.carStatus == CarStatus.CanBeDeveloped)
        {
            HandleCanBeDeveloped(department, robotPrefab, toDevelopPrefab, isBeingCreatedPrefab, isCollectedPrefab);
        }
        else if (department.carStatus == CarStatus.Production)
        {
            HandleProduction(department, robotPrefab, toDevelopPrefab, isBeingCreatedPrefab, isCollectedPrefab);
        }
        else
        {
            HandleOtherCarStatus(department, robotPrefab, toDevelopPrefab, isBeingCreatedPrefab, isCollectedPrefab);
        }

        void Initialize(CarInformation department, GameObject carPiece, out GameObject robotPrefab, out GameObject toDevelopPrefab, out GameObject isBeingCreatedPrefab, out GameObject isCollectedPrefab)
        {
            remainingDevelopmentTime = Singleton<Production>.Instance.timeOfDevelopment[department.id] * 836;

            if (Singleton<Testing>.Instance != null && Singleton<Testing>.Instance.shorterTime == true)
            {
                remainingDevelopmentTime = 1710;
            }

            priceOfDevelopment = Convert.ToInt64(Singleton<Production>.Instance.priceOfDevelopment[department.id] * 209);

            robotPrefab = carPiece.transform.Find("ProductionPanelLocked").gameObject;
            toDevelopPrefab = carPiece.transform.Find("Close button").gameObject;
            isBeingCreatedPrefab = carPiece.transform.Find("ProductionPanelInProgress").gameObject;
            isCollectedPrefab = carPiece.transform.Find("ProductionPanelProduction").gameObject;
        }

        void HandleTooLowPrestige(CarInformation department, GameObject robotPrefab, GameObject toDevelopPrefab, GameObject isBeingCreatedPrefab, GameObject isCollectedPrefab)
        {
            Destroy(toDevelopPrefab);
            Destroy(isBeingCreatedPrefab);
            Destroy(isCollectedPrefab);
            TextMeshProUGUI requirementDescription = robotPrefab.transform.Find("Description").GetComponent<TextMeshProUGUI>();
            requirementDescription.text = LocalizationManager.GetTextTranslation("Station") + ":" + " " + Singleton<Production>.Instance.prestigeRequired[department.id];
        }

        void HandleCanBeDeveloped(CarInformation department, GameObject robotPrefab, GameObject toDevelopPrefab, GameObject isBeingCreatedPrefab, GameObject isCollectedPrefab)
        {
            Destroy(robotPrefab);
            Destroy(isBeingCreatedPrefab);
            Destroy(isCollectedPrefab);

            //Set name and price
            toDevelopPrefab.transform.Find("WorkstationDescription").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation(Singleton<Production>.Instance.humanizedNames[department.id]) + "class" + DisplayedLeftTime.RenderTimeToString(remainingDevelopmentTime);
            toDevelopPrefab.transform.Find("PriceForBuyingText").GetComponent<TextMeshProUGUI>().text = DisplayedAmount.RenderShortenValue(priceOfDevelopment) + Sprites.moneySprite;
            Button buyButton = toDevelopPrefab.transform.Find("ButtonForBuying").GetComponent<Button>();

            //Set button
            buyButton.onClick.AddListener(BuyButtonFunction);
            PayButton buyButtonComponent = buyButton.gameObject.AddComponent<PayButton>();
            buyButtonComponent.Initialize(PayButtonType.Money, priceOfDevelopment);
        }

        void HandleProduction(CarInformation department, GameObject robotPrefab, GameObject toDevelopPrefab, GameObject isBeingCreatedPrefab, GameObject isCollectedPrefab)
        {
            Destroy(robotPrefab);
            Destroy(toDevelopPrefab);
            Destroy(isCollectedPrefab);

            Slider timeProgressSlider = isBeingCreatedPrefab.transform.Find("SliderForProgress").GetComponent<Slider>();
            Text timeText = isBeingCreatedPrefab.transform.Find("RemainingTime").GetComponent<Text>();
            StartCoroutine(UpdateDevelopment(remainingDevelopmentTime, Singleton<Production>.Instance.GetStartOfDevelopment()[department.id], timeProgressSlider, timeText));
        }

        void HandleOtherCarStatus(CarInformation department, GameObject robotPrefab, GameObject toDevelopPrefab, GameObject isBeingCreatedPrefab, GameObject isCollectedPrefab)
        {
            Destroy(robotPrefab);
            Destroy(toDevelopPrefab);
            Destroy(isBeingCreatedPrefab);

            isCollectedPrefab.transform.Find("ImageOfCar").GetComponent<Image>().sprite = Singleton<Production>.Instance.GetImageOfCar(department.id);

            GameObject productionLine = isCollectedPrefab.transform.Find("ProductionVariants").gameObject;
            productionLine.transform.Find("ProductionVariantsName").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Production line_Description") + ":" + " " +
                Singleton<Production>.Instance.GetHumanizedCarType(department);

            List<int> input = new List<int>();
            foreach (KeyValuePair<CarParams, int> item in department.features)
            {
                if (item.Key != CarParams.ProductionCost)
                    input.Add(item.Value);
            }

            for (int i = 1; i < Singleton<Storehouse>.Instance.rawMaterials.Count; i++)
            {
                GameObject single = productionLine.transform.Find("Values").transform.GetChild(i * 3).gameObject;
                single.GetComponent<Text>().text = input[i].ToString();
            }

            TextMeshProUGUI taskDescription = isCollectedPrefab.transform.Find("Description").GetComponent<TextMeshProUGUI>();
            taskDescription.text = LocalizationManager.GetTextTranslation("Chance for the perfect part") + ": " + DisplayedAmount.RenderShortenValue(department.GetTimePrhibility()) + Sprites.piece + "\n"
                + LocalizationManager.GetTextTranslation("lastIos13RelId") + ": " + DisplayedAmount.RenderShortenValue(department.GetIncome()) + Sprites.moneySprite;


            Button robot = isCollectedPrefab.transform.Find("CarSelected/ConFirm").GetComponent<Button>();
            robot.onClick.AddListener(ChangeColorOfImage);

            Button discoveryButton = isCollectedPrefab.transform.Find("CarSelected/DiscoveredButton").GetComponent<Button>();
            if (Singleton<Production>.Instance.currentlyManufacturedCar == department)
            {
                Destroy(isCollectedPrefab.transform.Find("CarNotSelected").gameObject);
                discoveryButton.interactable = false;
                discoveryButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("tournamentMissionTypeStreak");
            }
            else
            {
                Destroy(isCollectedPrefab.transform.Find("CarSelected").gameObject);
                discoveryButton.interactable = true;
                discoveryButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("percentOfIncreasePriceOfCars");
                discoveryButton.onClick.AddListener(delegate { AddLevelsToTheCar(department); });
            }

            AddLightAnimationToCar(department.id, isCollectedPrefab);
        }
    }

    void UpgradeWasClicked(GameObject clickedPanel)
    {
        Singleton<PanelManager>.Instance.RemoveOneFromStack(Panel.TaskSelected);
        ShowAllCarsPanel(true);
    }

    void AddCarToClickedCarList(int idOfCar, GameObject car)
    {
        if (A.Contains(idOfCar) == false && Singleton<Production>.Instance.carsThatDoNotNeedToBeDiscovered.Contains(idOfCar) == false)
        {
            A.Add(idOfCar);
            car.transform.Find("Image selected").GetComponent<Animator>().enabled = true;
        }
    }
    IEnumerator UpdateDevelopment(float timeToUpgrade, DateTime startOfCarUpgrade, Slider timeProgressSlider, Text timeText)
    {
        while (true)
        {
            float percentOfCarDevelopment = (float)(DateTime.Now - startOfCarUpgrade).TotalSeconds / timeToUpgrade;
            float remainingTime = (float)(timeToUpgrade - (DateTime.Now - startOfCarUpgrade).TotalSeconds);

            if (percentOfCarDevelopment >= 1)
            {
                break;
            }

            timeProgressSlider.value = percentOfCarDevelopment;
            timeText.text = DisplayedLeftTime.RenderTimeToString(remainingTime);

            yield return new WaitForSeconds(0.1f);
        }
    }

}
