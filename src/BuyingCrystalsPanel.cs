/*
 * Opens the crystal shop panel and, once it is shown, fills each offer row from the BuyingCrystals
 * singleton, pairing rows with products by sibling index. If the store failed to initialize, or a
 * purchase later fails, the offers are hidden and a translated error is shown. OnPurchaseFailed
 * uses the fields set while filling, so it needs the panel filled first.
 */
using I2.Loc;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;


public class BuyingCrystalsPanel : Singleton<BuyingCrystalsPanel>
{    
    private GameObject offersContainer;
    private GameObject errorMessage;

    public void Show()
    {
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Kup kryształy", Background.Large, Panel.BuyingCrystals, true, Direction.Right, InformationInPanel, null, null, null, null, false, false);
    }

    void InformationInPanel(GameObject panel)
    {
        offersContainer = panel.transform.Find("Offers container").gameObject;
        errorMessage = panel.transform.Find("Error message").gameObject;

        if (Singleton<BuyingCrystals>.Instance.initializingOfIAPFailed == false)
        {
            foreach (Transform offer in offersContainer.transform)
            {
                // Row i takes the i-th products key, so the third child uses the third key, which
                // is also the displayed crystal amount.
                int offerId = Singleton<BuyingCrystals>.Instance.products.Keys.ToList()[offer.GetSiblingIndex()];
                offer.transform.Find("Amount of crystals").GetComponent<TextMeshProUGUI>().text = $"{DisplayedAmount.GetDisplayedAmountWithSpaces(offerId)}{Sprites.crystalsSprite}";
                GameObject buyButton = offer.transform.Find("Buy").gameObject;
                // The price comes from the store list at the same index, so both lists must share
                // one order.
                Product product = Singleton<BuyingCrystals>.Instance.storeController.products.all[offer.GetSiblingIndex()];
                // offerId is a fresh local each pass, so every button buys its own offer.
                buyButton.GetComponent<Button>().onClick.AddListener(() => Singleton<BuyingCrystals>.Instance.Buy(offerId));

                buyButton.transform.Find("Text").GetComponent<Text>().text = $"{product.metadata.localizedPriceString} {product.metadata.isoCurrencyCode}";
            }
        }
        else
        {
            offersContainer.SetActive(false);
            errorMessage.SetActive(true);
            errorMessage.GetComponent<Text>().text = LocalizationManager.GetTextTranslation("Nie udało się połączyć ze sklepem");
        }
    }


    public void OnPurchaseFailed()
    {
        offersContainer.SetActive(false);
        errorMessage.SetActive(true);
        errorMessage.GetComponent<Text>().text = LocalizationManager.GetTextTranslation("Nie udało się zakupić kryształów");
    }
}
