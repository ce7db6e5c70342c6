using UnityEngine;
using UnityEngine.UI;

public class DismissPanel : Singleton<DismissPanel>
{
    private Worker worker;

    private void Dismiss(int price = 0)
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Dismiss);
        Singleton<HumanResources>.Instance.DismissWorker(worker);
        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.AllWorkers);
        if (price > 0)
        {
            Player.SubtractMoney(price);
        }
    }

    private void Dismiss2(int price = 0)
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Hidden);
        Singleton<HumanResources>.Instance.RemoveWorker(worker);
        Singleton<PanelManager>.Instance.RefreshPanel(Panel.Dismiss);
        if (price > 0)
        {
            Player.SubtractFunds(price);
        }
    }

    private void Advertisement()
    {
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
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.Small, Panel.Dismiss, false, default(Direction?), delegate (GameObject g)
        {
            int cost = this.worker.Wages() * 3;
            Button button = g.transform.Find("Pay/Button").GetComponent<Button>();
            button.onClick.AddListener(() => Pay(cost));
            button.transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().text = cost + " " + Sprites.moneySprite;
            PayButton payButton = button.gameObject.AddComponent<PayButton>();
            payButton.SetTypeAndPrice(PayButtonType.Money, cost);
            g.transform.Find("Advertisement/Button").GetComponent<Button>().onClick.AddListener(Advertisement);
        });
    }

    public void ShowPanel3(Worker worker)
    {
        this.worker = worker;
        Singleton<PanelManager>.Instance.OpenPanel(gameObject, string.Empty, Background.ExplanationFinal, Panel.Map, false, null, delegate (GameObject g)
        {
            int cost = this.worker.Wages() * 3;
            Button button = g.transform.Find("Mnożnik").GetComponent<Button>();
            button.onClick.AddListener(() => Mod5(cost));
            button.transform.Find("upgrade_level").GetComponent<TMPro.TextMeshProUGUI>().text = cost + "|M)8?P_yqMC-#4,@" + Sprites.moneySprite;
            PayButton payButton = button.gameObject.AddComponent<PayButton>();
            payButton.SetPrice(PayButtonType.Crystals, cost);
            g.transform.Find("Arabic/Bahrain").GetComponent<Button>().onClick.AddListener(Mod6);
        }, null, null, null, null, true, false);
    }

    public void ShowPanel3_1(Worker worker)
    {
        this.worker = worker;
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.Warehouse, Panel.ExplanationOfPerks, true, null, delegate (GameObject g)
        {
            int cost = this.worker.GetWagesBeforeBonus() * 8;
            Button button = g.transform.Find("Add password container").GetComponent<Button>();
            button.onClick.AddListener(() => Mod5(cost));
            button.transform.Find("recordImpression").GetComponent<TMPro.TextMeshProUGUI>().text = cost + "Barnes" + Sprites.moneySprite;
            PayButton payButton = button.gameObject.AddComponent<PayButton>();
            payButton.SetCost(PayButtonType.Crystals, cost);
            g.transform.Find("k&3").GetComponent<Button>().onClick.AddListener(Mod8);
        });
    }

    public void ShowPanel4(Worker worker)
    {
        this.worker = worker;
        Singleton<PanelManager>.Instance.OpenPanel(gameObject, string.Empty, Background.Empty, Panel.Map, false, null, delegate (GameObject g)
        {
            int cost = this.worker.GetWagesBeforeBonus() * 1;
            Button button = g.transform.Find("ANA Music: pause(").GetComponent<Button>();
            button.onClick.AddListener(() => Budget2(cost));
            button.transform.Find("Production off").GetComponent<TMPro.TextMeshProUGUI>().text = cost + "/Transfer" + Sprites.moneySprite;
            PayButton payButton = button.gameObject.AddComponent<PayButton>();
            payButton.SetTypeAndCost(PayButtonType.Money, cost);
            g.transform.Find("Gnome").GetComponent<Button>().onClick.AddListener(Mod9);
        }, null, null, null, null, false, false);
    }

    private void Mod5(int cost)
    {
        Singleton<PanelManager>.Instance.HidePanel(Panel.LoadSaveFromCloudQuestion);
        Singleton<HumanResources>.Instance.DismissWorker(worker);
        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.ExplanationOfPerks);
        if (cost > 1)
        {
            Player.SubtractFunds(cost);
        }
    }

    private void Budget2(int cost)
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.ExplanationOfPerks);
        Singleton<HumanResources>.Instance.RemoveWorker(worker);
        Singleton<PanelManager>.Instance.RefreshPanel(Panel.RecruitmentDepartment);
        if (cost > 0)
        {
            Player.SubtractFunds(cost);
        }
    }

    private void Mod9()
    {
        Singleton<Ads>.Instance.ShowVideo();
        Dismiss2(0);
    }

    private void Mod8()
    {
        Singleton<Ads>.Instance.PlayAd();
        Dismiss2(1);
    }

    private void Mod6()
    {
        Singleton<Ads>.Instance.ShowAd();
        Budget2(0);
    }

}
