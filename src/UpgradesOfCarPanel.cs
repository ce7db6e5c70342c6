using UnityEngine;

// On the "Production/Upgrades of car" panel that ProductionPanel spawns: the upgrades bought there go to Production's selected car only while it is open
public class UpgradesOfCarPanel : MonoBehaviour
{
    private Production production;
    private CarInformation car;

    private void Start()
    {
        production = Singleton<Production>.Instance;
        car = production.selectedCar;
    }

    private void OnDestroy()
    {
        // The selection is cleared only if it is still this car, so a car selected after this
        // panel opened stays selected.
        if (production != null && production.selectedCar == car)
            production.selectedCar = null;
    }
}
