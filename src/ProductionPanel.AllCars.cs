/*
 * Refreshes every car's status, then shows the all-cars production panel through the panel manager
 * with its show, start and hide callbacks, and queues the production tutorial. Clicking an upgrade
 * closes the selected-task panel and reopens this list. Clicked cars get a one-time arrow
 * animation, and a coroutine drives a development progress slider and countdown.
 */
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
        // Statuses are set before the panel opens so the list shows the current state.
        foreach (CarInformation car in Singleton<Production>.Instance.cars)
        {
            Singleton<Production>.Instance.SetCarStatus(car);
        }

        Singleton<PanelManager>.Instance.ShowPanel(this.gameObject, "Produkcja", Background.Large, Panel.AllCars, animation, Direction.Left, CarListPanelShowing, StartProductionPanel, null, null,
            HideProductionTutorial, false, false);

        StartCoroutine(Singleton<Tutorial>.Instance.TryToShowWithDelay(TutorialStep.Production));
    }

    void UpgradeWasClicked(GameObject clickedPanel)
    {
        // The task panel closes first so the car list takes its place.
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.TaskSelected);
        ShowAllCarsPanel(true);
    }

    void AddCarToClickedCarList(int idOfCar, GameObject car)
    {
        // Each car id is added once, and cars that need no discovery never animate.
        if (arrowsAnimationsForCar.Contains(idOfCar) == false && Singleton<Production>.Instance.carsThatDoNotNeedToBeDiscovered.Contains(idOfCar) == false)
        {
            arrowsAnimationsForCar.Add(idOfCar);
            car.transform.Find("Image selected").GetComponent<Animator>().enabled = true;
        }
    }
    IEnumerator UpdateDevelopment(float timeToUpgrade, DateTime startOfCarUpgrade, Slider timeProgressSlider, Text timeText)
    {
        while (true)
        {
            // Example: after 30 of 120 seconds, progress is 0.25 and remaining time is 90.
            float percentOfCarDevelopment = (float)(Player.DateTimeUtcNow() - startOfCarUpgrade).TotalSeconds / timeToUpgrade;
            float remainingTime = (float)(timeToUpgrade - (Player.DateTimeUtcNow() - startOfCarUpgrade).TotalSeconds);

            // The loop exits before the slider reaches 1, so the final value is not written here.
            if (percentOfCarDevelopment >= 1)
            {
                break;
            }

            timeProgressSlider.value = percentOfCarDevelopment;
            timeText.text = DisplayedLeftTime.WithoutSquareBracketsAndWithoutZeros(remainingTime);

            yield return new WaitForSeconds(0.1f);
        }
    }

}
