/*
 * Detects when the player can no longer progress, shows a one-time bankruptcy panel and restarts
 * the game when asked. Start takes the saved bankruptcy state and subscribes OnMoneyAmountChanged
 * to the money event. That handler compares money with the first raw material's price and looks
 * for any income source: raw stock, subassemblies or parked cars. For players in a company, other
 * players' bankruptcies are fetched, and ones not yet seen become mailbox messages.
 */
using System.Collections;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Bankruptcy : Singleton<Bankruptcy>
{
    private BankruptcyData data;

    private bool IsThereEnoughMoneyToBuyRawMaterialOnFirstStand() {
        // True only when the balance is not negative and money is at least the price of the first
        // entry in the storehouse's raw material values, with the price converted to ulong.
        return !Singleton<Player>.Instance.hasNegativeAmountOfMoney && !(Singleton<Player>.Instance.money < System.Convert.ToUInt64(Singleton<Storehouse>.Instance.rawMaterials.Values.ToList()[0].GetPrice()));
    }

    private bool IsThereAnySubassembly() {
        return Singleton<Subassemblies>.Instance.data.subassemblies.Count > 0;
    }

    private bool PlayerCanEarnMoney() {
        return IsThereAnyRawMaterial() || IsThereAnySubassembly() || IsThereAnyParkingCar();
    }

    public IEnumerator NewGame() {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Settings);
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Bankruptcy);
        Singleton<Loading>.Instance.ShowSceneLoadingPanel();
        // Waits one frame so the loading panel can appear before the scene reloads.
        yield return null;

        Singleton<Player>.Instance.OnBankruptcy();
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Singleton<Player>.Instance.Load();
    }

    private void TryToAddBankruptMessages() {
        if (Singleton<Company>.Instance.PlayerIsInCompany())
            Singleton<ApiManager>.Instance.GetPlayersBankruptcy(OnPlayersBankruptcyReceived, null, null);
    }

    public void OnMoneyAmountChanged() {
        // The panel fires once per save, since panelWasShown is persisted. It also needs all three
        // conditions: the first material is unaffordable, no income source exists, and no money
        // reset is pending.
        if (!data.panelWasShown &&
        !IsThereEnoughMoneyToBuyRawMaterialOnFirstStand() &&
        !PlayerCanEarnMoney() &&
        !Singleton<Player>.Instance.moneyWillBeReset) {
            Singleton<BankruptcyPanel>.Instance.Show();
            Singleton<Sounds>.Instance.PlaySound(SoundName.Bankrupt);
            data.panelWasShown = true;
            Singleton<Player>.Instance.SaveBankruptcy(data);
        }
    }

    private bool IsThereAnyParkingCar() {
        return Singleton<Parking>.Instance.parkingCars.Count > 0;
    }

    // Start is called before the first frame update
    private void Start() {
        // Must be assigned before the listener is added, because OnMoneyAmountChanged reads data.
        data = Singleton<Player>.Instance.bankruptcyData;

        EventManager.AddListener("moneyAmountChanged", OnMoneyAmountChanged);

        TryToAddBankruptMessages();
    }

    private bool IsThereAnyRawMaterial() {
        return Singleton<Storehouse>.Instance.rawMaterials.Values.ToList().Any(rawMaterial => rawMaterial.quantity > 0);
    }

    private void OnPlayersBankruptcyReceived(Newtonsoft.Json.Linq.JObject response) {
        BankruptcyContainer c = Newtonsoft.Json.JsonConvert.DeserializeObject<BankruptcyContainer>(response.ToString(Newtonsoft.Json.Formatting.None));
        bool shouldSave = false;
        foreach (BankruptPlayer bankrupter in c.bankrupt_players) {
            // An entry counts as new only if no saved entry matches on nick, date and
            // bankrupted_at together. The player's own nick is skipped.
            if (!data.savedBankruptPlayers.Any(p => p.nick == bankrupter.nick && p.date == bankrupter.date && p.bankrupted_at == bankrupter.bankrupted_at) &&
                bankrupter.nick != Singleton<Player>.Instance.nick) {
                shouldSave = true;
                data.savedBankruptPlayers.Add(bankrupter);

                // The translated text holds the /1/ placeholder, which is replaced with the nick.
                Singleton<Mailbox>.Instance.AddMessage(LocalizationManager.GetTextTranslation("/1/ zbankrutował i zaczął grę od nowa.").Replace("/1/", bankrupter.nick));
            }
        }
        // Saves only when at least one new entry was added.
        if (shouldSave)
            Singleton<Player>.Instance.SaveBankruptcy(data);
    }
}
