/*
 * Opens the upgrades panel for one car. A delegate makes that car the selected car in Production,
 * fills the title and three upgrade rows with prices and level-adding actions, and rewires the
 * close button. SpawnPanel shows the panel and runs the same delegate from both callbacks it
 * passes to ShowPanel.
 */
using UnityEngine;
using I2.Loc;
using TMPro;
using UnityEngine.UI;

public partial class ProductionPanel : Singleton<ProductionPanel> 
{
  public void ShowUpgradesOfCarPanel(CarInformation ci) 
  {
    PanelAdjustmentsDelegate setPanelProperties = (panel) =>
    { 
      // The car is stored before any price is read. Because the delegate captures ci, every later
      // run of it selects this car again.
      Singleton<Production>.Instance.selectedCar = ci;
      CarInformation selectedCar = Singleton<Production>.Instance.selectedCar;

      panel.transform.Find("Title").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Ulepszenia") + " " +

      Singleton<Production>.Instance.GetHumanizedCarType(ci);

      // The price is requested with the car's current level for this stat, so it is recomputed
      // each time the delegate runs.
      long carValueUpgradePrice = Singleton<Production>.Instance.GetPriceOfUpgrade(selectedCar, selectedCar.carValueLevel);

      UpgradeOfCarValue(panel.transform.Find("Car value").gameObject,
                    ci.carValueLevel,
                    "Wartość samochodu poziom", 
                    "+",
                    carValueUpgradePrice,
                    Singleton<Production>.Instance.AddCarValueLevel);

      long projectDevelopmentUpgradePrice = Singleton<Production>.Instance.GetPriceOfUpgrade(selectedCar, selectedCar.projectDevelopmentLevel);
      UpgradeOfCarValue(panel.transform.Find("Project development").gameObject,
                    ci.projectDevelopmentLevel,
                    "Dopracowanie projektu poziom", 
                    "+",
                    projectDevelopmentUpgradePrice,
                    Singleton<Production>.Instance.AddProjectDevelopmentLevel);

      long carConstructionTimeUpgradePrice = Singleton<Production>.Instance.GetPriceOfUpgrade(selectedCar, selectedCar.carConstructionTimeLevel);
      // This row passes "-" where the other two rows pass "+".
      UpgradeOfCarValue(panel.transform.Find("Car construction time").gameObject,
                    ci.carConstructionTimeLevel,
                    "Czas budowy samochodu poziom", 
                    "-",
                    carConstructionTimeUpgradePrice,
                    Singleton<Production>.Instance.AddCarConstructionTimeLevel);

      // Listeners are cleared first because the delegate can run more than once. Without this,
      // each run would add another close handler.
      panel.transform.Find("Close button").GetComponent<Button>().onClick.RemoveAllListeners();
      panel.transform.Find("Close button").GetComponent<Button>().onClick.AddListener(() => 
      {
          Singleton<PanelManager>.Instance.TryToClosePanel(Panel.UpgradesOfCar);
          // After this panel is closed, the all-cars panel is shown again.
          ShowAllCarsPanel(false);
      });
    };
    
    SpawnPanel<UpgradesOfCarPanel>(Panel.UpgradesOfCar, setPanelProperties);
  }

  // Shows the panel with its component T; a refresh of the panel fills it again
  private void SpawnPanel<T>(Panel panel, PanelAdjustmentsDelegate setPanelProperties) where T : Component
  {
    Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.Large, panel, false, null, (spawnedPanel) =>
    {
      // Only this callback adds T, so the refresh callback reuses the component already on the
      // panel.
      spawnedPanel.AddComponent<T>();
      setPanelProperties(spawnedPanel);
    }, (spawnedPanel) => setPanelProperties(spawnedPanel));
  }
}
