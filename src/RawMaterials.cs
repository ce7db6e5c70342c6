/*
 * Runs the raw-materials panel, where each built stand's material is bought into or sold from the
 * storehouse in batches of a chosen size. ShowPanel passes PanelManager three callbacks: one fills
 * the panel when it is built, one closes and reopens it without animation, and one updates it in
 * place. The fill and update callbacks both fill each stand's row through
 * InformationInSellRawMaterialContainer. The amount buttons and every row share chosenAmount, and
 * choosing an amount or buying asks PanelManager to refresh the panel so prices and buttons are
 * redrawn. idOfPlayedAnimations carries a buy from its click handler to the next redraw, where
 * that material's amount pulses once.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RawMaterials : Singleton<RawMaterials> {
    /// <summary>
    /// Batch size for every buy and sell. It starts at 1 and changes only through the amount
    /// buttons.
    /// </summary>
    private int chosenAmount = 1;
    /// <summary>
    /// Indices of materials bought since the last redraw. Each index is removed when its pulse
    /// starts, so one buy gives one pulse.
    /// </summary>
    private List<int> idOfPlayedAnimations = new List<int>();

    #region Panels

    public void ShowPanel(bool showAnimation) {
        Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "Surowce", Background.Large, Panel.RawMaterials, showAnimation, Direction.Left, delegate (GameObject panel) {
            StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.RawMaterials, panel.transform.Find("Scroll rect").GetComponent<ScrollRect>(), true, false));
            UpdateStorehouseCapacityAndSelectedAmount(panel);

            // Rows follow stand order. The first unbuilt stand's row shows the locked message and
            // every later row is destroyed. With stands 0 and 1 built and stand 2 not, rows 0 and
            // 1 are filled, row 2 is locked and rows 3 onward are removed.
            bool haveNotBuiltStand = false;
            for (int i = 0; i < Singleton<ProductionController>.Instance.numberOfStands; i++) {
                GameObject obj = panel.transform.Find("Scroll rect/Mask/Content").GetChild(i).gameObject;
                if (haveNotBuiltStand) {
                    Destroy(obj);
                }
                else {
                    bool wasBuilt = Singleton<ProductionController>.Instance.stands[i].WasBuilt();
                    if (wasBuilt) {
                        GameObject rawMaterialContainer = obj.transform.Find("Can buy or sell raw material").gameObject;
                        InformationInSellRawMaterialContainer(rawMaterialContainer, i);
                    }
                    else {
                        obj.transform.Find("Can't buy or sell raw material").gameObject.SetActive(true);
                        haveNotBuiltStand = true;
                    }
                }
            }
        }, delegate (GameObject panel) {
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.RawMaterials);
            ShowPanel(false);
        }, delegate (GameObject panel) {
            UpdateStorehouseCapacityAndSelectedAmount(panel);
            UpdateInformationInRawMaterialsContainers(panel);
        }, null, null, false, false);

        Singleton<Tutorial>.Instance.TryToHide(TutorialStep.BuildingOfStand2);
        StartCoroutine(Singleton<Tutorial>.Instance.TryToShowWithDelay(TutorialStep.RawMaterials));
    }

    #endregion

    #region Information in windows

    private void UpdateStorehouseCapacityAndSelectedAmount(GameObject panel) {
        panel.transform.Find("Storehouse capacity").GetComponent<TextMeshProUGUI>().text = Singleton<Storehouse>.Instance.GetStorehouseCapacity();

        GameObject amountContainer = panel.transform.Find("Choose the amount").gameObject;

        // Each child that has a Button must have an integer name, because Convert.ToInt32 parses
        // it. The button matching chosenAmount is disabled to mark the current choice. Listeners
        // are cleared first so repeated refreshes do not stack handlers.
        foreach (Transform btn in amountContainer.transform) {
            var button = btn.GetComponent<Button>();
            if (button != null) {
                int amount = Convert.ToInt32(button.gameObject.name);
                button.interactable = amount != chosenAmount;
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(delegate () {
                    chosenAmount = amount;
                    Singleton<PanelManager>.Instance.TryToRefreshInformationInPanel(Panel.RawMaterials);
                });
            }
        }
    }

    /// <summary>
    /// Only built stands are touched here. Locked and removed rows keep the state they were given
    /// when the panel was shown.
    /// </summary>
    private void UpdateInformationInRawMaterialsContainers(GameObject panel) {
        for (int i = 0; i < Singleton<ProductionController>.Instance.numberOfStands; i++) {

            bool wasBuilt = Singleton<ProductionController>.Instance.stands[i].WasBuilt();
            if (wasBuilt) {
                GameObject obj = panel.transform.Find("Scroll rect/Mask/Content").GetChild(i).gameObject;
                GameObject rawMaterialContainer = obj.transform.Find("Can buy or sell raw material").gameObject;
                InformationInSellRawMaterialContainer(rawMaterialContainer, i);
            }
        }
    }

    private void InformationInSellRawMaterialContainer(GameObject container, int materialIndex) {
        // Storehouse calls take a 1-based material number, while the rawMaterials list and the row
        // children are 0-based, so index 0 becomes number 1.
        int materialNumber = materialIndex + 1;
        container.SetActive(true);
        RawMaterial rawMaterial = Singleton<Storehouse>.Instance.rawMaterials[materialIndex];

        GameObject materialAmount = container.transform.Find("Amount").gameObject;
        materialAmount.GetComponent<Text>().text = DisplayedAmount.GetDisplayedAmount((long)rawMaterial.quantity);
        if (idOfPlayedAnimations.Contains(materialIndex)) {
            idOfPlayedAnimations.Remove(materialIndex);
            StartCoroutine(Singleton<PanelManager>.Instance.StartPulseNotLoopAnimation(materialAmount.GetComponent<Animator>()));
        }

        // The price is computed at redraw time and captured by the buy listener, so a click pays
        // the amount that was last displayed.
        int priceForBuyingMaterials = Singleton<Storehouse>.Instance.GetPriceForBuyingMaterials(materialNumber, chosenAmount, false);
        container.transform.Find("Information/Buying price").GetComponent<TextMeshProUGUI>().text = DisplayedAmount.GetDisplayedAmount(priceForBuyingMaterials) + Sprites.moneySprite;

        Button buyButton = container.transform.Find("Buttons/Buy").GetComponent<Button>();
        buyButton.onClick.RemoveAllListeners();
        buyButton.onClick.AddListener(delegate () {
            Singleton<Storehouse>.Instance.AddRawMaterialsToStand(materialNumber, chosenAmount, priceForBuyingMaterials);
            idOfPlayedAnimations.Add(materialIndex);
            Singleton<PanelManager>.Instance.TryToRefreshInformationInPanel(Panel.RawMaterials);
        });
        // Without enough capacity for the batch, the buy button is disabled. Otherwise a PayButton
        // is added once, then reused and given the current price.
        if (Singleton<Storehouse>.Instance.ThereIsEnoughCapacity(chosenAmount)) {
            PayButton payButton = buyButton.gameObject.GetComponent<PayButton>();
            if (payButton == null) {
                payButton = buyButton.gameObject.AddComponent<PayButton>();
            }
            payButton.SetTypeAndPrice(PayButtonType.Money, priceForBuyingMaterials);
        }
        else {
            buyButton.interactable = false;
        }

        int priceForSellingMaterials = Singleton<Storehouse>.Instance.GetPriceForSelingMaterials(materialNumber, chosenAmount);
        container.transform.Find("Information/Selling price").GetComponent<TextMeshProUGUI>().text = DisplayedAmount.GetDisplayedAmount(priceForSellingMaterials) + Sprites.moneySprite;

        Button sellButton = container.transform.Find("Buttons/Sell").GetComponent<Button>();
        sellButton.onClick.RemoveAllListeners();
        // Selling credits the money and removes the materials. Unlike buying, it neither queues a
        // pulse nor requests a refresh here.
        sellButton.onClick.AddListener(delegate () {
            Player.AddMoney(priceForSellingMaterials);
            Singleton<Storehouse>.Instance.SubstractRawMaterialsFromStand(materialNumber, chosenAmount);
        });
        // Selling needs stock to cover the whole batch. With 3 in stock and a chosen amount of 5,
        // the button is disabled.
        sellButton.interactable = chosenAmount <= rawMaterial.quantity;
    }

    #endregion
}
