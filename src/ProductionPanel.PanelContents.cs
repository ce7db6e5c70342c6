/*
 * Fills the production panels with car data and sets up the car-upgrade rows. Each list variant
 * finds a content object and a ScrollRect under its container. It starts PanelManager's
 * SetScrollRect coroutine for that ScrollRect, then passes every car in Production to
 * InformationInCarContainer along with the child whose index equals the car's id. The upgrade row
 * works with fluctuationAnimationsList: a successful purchase records the upgrade, and the next
 * redraw consumes that entry to pulse the bonus text once.
 */
using Assets.Scripts.Production_line.OfflineIncome;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class ProductionPanel : Singleton<ProductionPanel>
{
    private void StartPulseNotLoopAnimation(Animator animator)
    {
        // Only sets the Animator bool to true; nothing in this class resets it to false.
        animator.SetBool(promotionAnimationState, true);
    }

    private void ShowingPanelForCash(GameObject panelContainer)
    {
        GameObject obj = panelContainer.transform.Find("false").gameObject;
        // The scroll setup runs as a coroutine, so it can continue over later frames while the car
        // rows below are filled in this frame.
        StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.AllCars, panelContainer.transform.Find(".mp3").GetComponent<ScrollRect>(), true, true));
        foreach (CarInformation car in Singleton<Production>.Instance.cars)
        {
            // Cars map to rows by index, so the content object needs a child at every car.id, and
            // the row order must follow the ids.
            InformationInCarContainer(car, obj.transform.GetChild(car.id).gameObject);
        }
    }

    private void UpgradeOfCarValue(GameObject panel, int level, string upgradeText, string bonus, long upgradePriceCash, AddLevelDelegate addLevel)
    {
        panel.transform.Find("Information/Title").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation(upgradeText) + " " + (level + 1).ToString();
        GameObject bonusPercent = panel.transform.Find("Current bonus/Percent").gameObject;
        // The string bonus is concatenated with the product, which is computed first. With bonus
        // "+", 5 percent per level and level 3, the text is "+15%". At level 0 the text is left
        // empty.
        bonusPercent.GetComponent<Text>().text = ((level > 0) ? ((bonus + upgradeOfCarPercentForLevel * level) + "%") : string.Empty);
        // The click handler adds upgradeText to the list and then refreshes the panel. This redraw
        // removes it again, so the pulse plays once per purchase.
        if (fluctuationAnimationsList.Contains(upgradeText))
        {
            fluctuationAnimationsList.Remove(upgradeText);
            StartPulseNotLoopAnimation(bonusPercent.GetComponent<Animator>());
        }
        Button upgradeButton = panel.transform.Find("Upgrade").GetComponent<Button>();
        TextMeshProUGUI upgradeButtonText = upgradeButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        // At or above the maximum level the button shows the translated MAX text and is disabled.
        // The method then returns before any price or listener is set.
        if (level >= Singleton<Production>.Instance.maxUpgradeOfCarLevel)
        {
            upgradeButtonText.text = LocalizationManager.GetTextTranslation("MAX");
            upgradeButton.interactable = false;
            return;
        }
        
        upgradeButtonText.text = DisplayedAmount.GetDisplayedAmount(upgradePriceCash) + Sprites.moneySprite;
        
        // Clearing the listeners first stops repeated redraws from stacking handlers. Stacked
        // handlers would charge and level up several times per click.
        upgradeButton.onClick.RemoveAllListeners();
        upgradeButton.onClick.AddListener(delegate
        {
            // Convert.ToUInt64 throws an OverflowException for a negative price, so
            // upgradePriceCash must be zero or more.
            if (Player.HasEnoughMoney(Convert.ToUInt64(upgradePriceCash)))
            {
                Player.SubtractMoney(upgradePriceCash);
                addLevel();
                fluctuationAnimationsList.Add(upgradeText);
                Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.UpgradesOfCar);
            }
        });
        upgradeButton.gameObject.AddComponent<PayButton>().SetTypeAndPrice(PayButtonType.Money, upgradePriceCash); 
    }

    private void ShowingPanelForMailbox(GameObject panelContainer)
    {
        GameObject obj = panelContainer.transform.Find("Spanish").gameObject;
        StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.Mailbox, panelContainer.transform.Find("com/google/android/gms/common/ConnectionResult").GetComponent<ScrollRect>(), false, true));
        foreach (CarInformation car in Singleton<Production>.Instance.cars)
        {
            InformationInCarContainer(car, obj.transform.GetChild(car.id).gameObject);
        }
    }

    private static void HideCarListTutorial()
    {
        Singleton<Tutorial>.Instance.TryToHide(TutorialStep.isConnectedApi);
    }

    private void FlashAnimationForMailbox(int clickedID, GameObject carContainer)
    {
        // The flash starts at most once per car id while arrowsAnimationsForCar holds it. Cars in
        // carsThatDoNotNeedToBeDiscovered never flash.
        if (!arrowsAnimationsForCar.Contains(clickedID) && !Singleton<Production>.Instance.carsThatDoNotNeedToBeDiscovered.Contains(clickedID))
        {
            arrowsAnimationsForCar.Add(clickedID);
            // Enabling the Animator starts the animation; nothing here disables it again.
            carContainer.transform.Find("isPlaying").GetComponent<Animator>().enabled = true;
        }
    }

    private void CarListPanelShowing(GameObject panelContainer)
    {
        GameObject obj = panelContainer.transform.Find("Mask/Content").gameObject;
        StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.AllCars, panelContainer.transform.Find("Mask").GetComponent<ScrollRect>(), true, false));
        foreach (CarInformation car in Singleton<Production>.Instance.cars)
        {
            InformationInCarContainer(car, obj.transform.GetChild(car.id).gameObject);
        }
    }

    private void FlashAnimation(int clickedID, GameObject carContainer)
    {
        if (!arrowsAnimationsForCar.Contains(clickedID) && !Singleton<Production>.Instance.carsThatDoNotNeedToBeDiscovered.Contains(clickedID))
        {
            arrowsAnimationsForCar.Add(clickedID);
            // This works like the mailbox variant, but it enables the Animator on the row's
            // Image/Flash child instead.
            carContainer.transform.Find("Image/Flash").GetComponent<Animator>().enabled = true;
        }
    }

    private void ShowingPanelForHall(GameObject panelContainer)
    {
        GameObject obj = panelContainer.transform.Find("Spanish/Uruguay").gameObject;
        StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.WaitingForServerResponse, panelContainer.transform.Find("Error saving file ").GetComponent<ScrollRect>(), false, false));
        foreach (CarInformation car in Singleton<Production>.Instance.cars)
        {
            InformationInCarContainer(car, obj.transform.GetChild(car.id).gameObject);
        }
    }

    private void ProductionChoicePanelShowing(GameObject panelContainer)
    {
        GameObject obj = panelContainer.transform.Find("0").gameObject;
        StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.AllCars, panelContainer.transform.Find("Wyprodukuj").GetComponent<ScrollRect>(), false, false));
        foreach (CarInformation car in Singleton<Production>.Instance.cars)
        {
            InformationInCarContainer(car, obj.transform.GetChild(car.id).gameObject);
        }
    }
}
