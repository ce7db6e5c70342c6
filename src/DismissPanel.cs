/*
 * Shows a panel for dismissing one worker, either for three times their wages or by watching an
 * ad. ShowPanel stores the worker and wires both buttons; each path ends in Dismiss, which closes
 * the panel, removes the worker, refreshes the worker list and charges only a positive price.
 */
using UnityEngine;
using UnityEngine.UI;

public class DismissPanel : Singleton<DismissPanel>
{
    /// <summary>
    /// Set by ShowPanel and read later by the button handlers.
    /// </summary>
    private Worker worker;

    private void Dismiss(int price = 0)
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Dismiss);
        Singleton<HumanResources>.Instance.DismissWorker(worker);
        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.AllWorkers);
        // The ad path passes zero, so nothing is charged.
        if (price > 0)
        {
            Player.SubtractMoney(price);
        }
    }

    private void Advertisement()
    {
        // No ad result is checked; dismissal follows as soon as ShowAd returns.
        Singleton<Ads>.Instance.ShowAd();
        Dismiss(0);
    }

    private void Pay(int price)
    {
        Dismiss(price);
    }

    public void ShowPanel(Worker worker)
    {
        this.worker = worker;
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.Small, Panel.Dismiss, false, null, delegate (GameObject g)
        {
            // Wages of 50 give a cost of 150, fixed when the panel is built.
            int cost = this.worker.Wages() * 3;
            Button button = g.transform.Find("Pay/Button").GetComponent<Button>();
            button.onClick.AddListener(() => Pay(cost));
            button.transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = cost + " " + Sprites.moneySprite;
            PayButton payButton = button.gameObject.AddComponent<PayButton>();
            payButton.SetTypeAndPrice(PayButtonType.Money, cost);
            g.transform.Find("Advertisement/Button").GetComponent<Button>().onClick.AddListener(Advertisement);
        });
    }

}
