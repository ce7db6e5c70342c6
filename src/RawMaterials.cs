using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RawMaterials : Singleton<RawMaterials> {
    private int chosenAmount = 1;
    private List<int> idOfPlayedAnimations = new List<int>();

    #region Panels

    public void ShowPanel(bool A) {
        Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "Surowce", Background.Large, Panel.RawMaterials, A, new Direction?(Direction.Left), delegate (GameObject _) {
            StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.RawMaterials, _.transform.Find("Scroll rect").GetComponent<ScrollRect>(), true, false));
            UpdateStorehouseCapacityAndSelectedAmount(_);

            bool haveNotBuiltStand = false;
            for (int i = 0; i < Singleton<ProductionController>.Instance.numberOfStands; i++) {
                GameObject obj = _.transform.Find("Scroll rect/Mask/Content").GetChild(i).gameObject;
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
        }, delegate (GameObject _) {
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.RawMaterials);
            ShowPanel(false);
        }, delegate (GameObject _) {
            UpdateStorehouseCapacityAndSelectedAmount(_);
            UpdateInformationInRawMaterialsContainers(_);
        }, null, null, false, false);

        Singleton<Tutorial>.Instance.TryToHide(TutorialStep.BuildingOfStand2);
        StartCoroutine(Singleton<Tutorial>.Instance.TryToShowWithDelay(TutorialStep.RawMaterials));
    }

    #endregion

    #region Information in windows

    private void UpdateStorehouseCapacityAndSelectedAmount(GameObject A) {
        A.transform.Find("Storehouse capacity").GetComponent<TextMeshProUGUI>().text = Singleton<Storehouse>.Instance.GetStorehouseCapacity();

        GameObject amountContainer = A.transform.Find("Choose the amount").gameObject;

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

    private void UpdateInformationInRawMaterialsContainers(GameObject A) {
        for (int i = 0; i < Singleton<ProductionController>.Instance.numberOfStands; i++) {

            bool wasBuilt = Singleton<ProductionController>.Instance.stands[i].WasBuilt();
            if (wasBuilt) {
                GameObject obj = A.transform.Find("Scroll rect/Mask/Content").GetChild(i).gameObject;
                GameObject B = obj.transform.Find("Can buy or sell raw material").gameObject;
                InformationInSellRawMaterialContainer(B, i);
            }
        }
    }

    private void InformationInSellRawMaterialContainer(GameObject A, int B) {
        int a = B + 1;
        A.SetActive(true);
        RawMaterial rawMaterial = Singleton<Storehouse>.Instance.rawMaterials[B];

        GameObject materialAmount = A.transform.Find("Amount").gameObject;
        materialAmount.GetComponent<Text>().text = DisplayedAmount.GetDisplayedAmount((long)rawMaterial.quantity);
        if (idOfPlayedAnimations.Contains(B)) {
            idOfPlayedAnimations.Remove(B);
            StartCoroutine(Singleton<PanelManager>.Instance.StartPulseNotLoopAnimation(materialAmount.GetComponent<Animator>()));
        }

        int priceForBuyingMaterials = Singleton<Storehouse>.Instance.GetPriceForBuyingMaterials(a, chosenAmount, false);
        A.transform.Find("Information/Buying price").GetComponent<TextMeshProUGUI>().text = DisplayedAmount.GetDisplayedAmount((long)priceForBuyingMaterials) + Sprites.moneySprite;

        Button buyButton = A.transform.Find("Buttons/Buy").GetComponent<Button>();
        buyButton.onClick.RemoveAllListeners();
        buyButton.onClick.AddListener(delegate () {
            Singleton<Storehouse>.Instance.AddRawMaterialsToStand(a, chosenAmount, priceForBuyingMaterials);
            idOfPlayedAnimations.Add(B);
            Singleton<PanelManager>.Instance.TryToRefreshInformationInPanel(Panel.RawMaterials);
        });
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

        int priceForSellingMaterials = Singleton<Storehouse>.Instance.GetPriceForSelingMaterials(a, chosenAmount);
        A.transform.Find("Information/Selling price").GetComponent<TextMeshProUGUI>().text = DisplayedAmount.GetDisplayedAmount((long)priceForSellingMaterials) + Sprites.moneySprite;

        Button sellButton = A.transform.Find("Buttons/Sell").GetComponent<Button>();
        sellButton.onClick.RemoveAllListeners();
        sellButton.onClick.AddListener(delegate () {
            Player.AddMoney(priceForSellingMaterials);
            Singleton<Storehouse>.Instance.SubstractRawMaterialsFromStand(a, chosenAmount);
        });
        sellButton.interactable = chosenAmount <= rawMaterial.quantity;
    }

    #endregion
}
