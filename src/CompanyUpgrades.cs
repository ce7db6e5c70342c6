/*
 * Keeps the company's list of upgrades and turns each upgrade's amount into multipliers or addends
 * that other systems read. Start builds eight upgrades at level one and then asks the server for
 * saved levels. Those levels arrive as JSON and are matched to upgrades by title. Each load or
 * reset of levels makes Production update car prices. A purchase takes the points and raises the
 * level locally before saving to the server, and either failure callback undoes both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;

public class CompanyUpgrades : Singleton<CompanyUpgrades>
{
    [HideInInspector]
    public List<CompanyUpgrade> upgrades = new List<CompanyUpgrade>();

    public float GetUpgradeMultiplier(CompanyUpgradeType type, bool decrease = false)
    {
        // First throws InvalidOperationException when no upgrade has this type, so a call before
        // Start fills the list will throw.
        CompanyUpgrade upgrade = upgrades.First(u => u.type == type);
        // The amount is read as a percent: an amount of 10 gives 1.1, or 0.9 when decrease is
        // true.
        return (100.0f + upgrade.GetAmount() * (decrease ? -1f : 1f)) / 100f;
    }

    public int GetUpgradeAddend(CompanyUpgradeType type)
    {
        CompanyUpgrade upgrade = upgrades.First(u => u.type == type);
        return upgrade.GetAmount();
    }

    public int GetEarnedPoints()
    {
        int spentPoints = 0;
        foreach (CompanyUpgrade upgrade in upgrades)
        {
            // Each level's price is one more than the last. With startPrice 8 and level 4,
            // Range(9, 3) sums to 9+10+11=30. Fixed-price upgrades cost startPrice per level past
            // the first, so 15 at level 3 gives 30. A level below 1 makes Range throw.
            if (upgrade.priceType == UpgradePriceType.EachSubsequentAmountOfCrystalsAddedOne)
                spentPoints += Enumerable.Sum(Enumerable.Range(upgrade.startPrice + 1, upgrade.level - 1));
            else
                spentPoints += upgrade.startPrice * (upgrade.level - 1);
        }
        // Points earned are the points spent on upgrades plus the points not yet spent.
        return spentPoints + Singleton<Company>.Instance.companyDetails.points;
    }

    public void SetCompanyUpgradesLevels(string json)
    {
        Upgrades savedUpgrades = JsonUtility.FromJson<Upgrades>(json);
        foreach (Upgrade savedUpgrade in savedUpgrades.company_upgrades)
        {
            // Saved names that match no title are skipped. Convert.ToInt32 throws on a level
            // string that is not a number.
            if (upgrades.Any(u => u.title == savedUpgrade.name))
                upgrades.First(u => u.title == savedUpgrade.name).level = Convert.ToInt32(savedUpgrade.level);
        }
        OnSetCompanyUpgradesLevels();
    }

    public void GetCompanyUpgrades()
    {
        // A player outside a company sends no request and keeps the default levels from Start.
        if (!Singleton<Company>.Instance.PlayerIsInCompany())
            return;
        Singleton<ApiManager>.Instance.GetCompanyUpgrades(delegate (JObject response)
        {
            SetCompanyUpgradesLevels(response.ToString());
        }, null, null, false);
    }

    public void TryToAddTestingPoints()
    {
        // The testing pool is zeroed after the transfer, so a second call adds nothing.
        Singleton<Company>.Instance.companyDetails.points += Singleton<Testing>.Instance.companyPoints;
        Singleton<Testing>.Instance.companyPoints = 0;
    }

    public bool CanBuyUpgrade(CompanyUpgrade upgrade, int price)
    {
        // The price comes from the caller and is not worked out here.
        return !upgrade.IsMaxLevel() && HasEnoughPoints(price) && IsPresidentOrRightHandMan();
    }

    public void AddLevel(CompanyUpgrade upgrade)
    {
        // The price is read before the level changes and is held by both callbacks, so each
        // rollback refunds exactly what was taken.
        int price = upgrade.GetPrice();
        Singleton<Company>.Instance.companyDetails.points -= price;
        upgrade.level++;
        // The panel shows the new level before the server confirms the save.
        Singleton<PanelManager>.Instance.TryToRefreshInformationInPanel(Panel.CompanyUpgrades);
        Singleton<ApiManager>.Instance.SaveCompanyUpgrade(upgrade.level, upgrade.title, price,
            () =>
            {
                // This callback leads to the no-connection handler. The second callback leads to
                // the server-problem panel, and both undo the purchase first.
                upgrade.level--;
                Singleton<Company>.Instance.companyDetails.points += price;
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyUpgrades);
                Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
            },
            () =>
            {
                upgrade.level--;
                Singleton<Company>.Instance.companyDetails.points += price;
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyUpgrades);
                Singleton<ProblemWithServer>.Instance.TryToShowPanel();
            });
    }

    public void ResetLevelsOfUpgrades()
    {
        foreach (CompanyUpgrade upgrade in upgrades)
        {
            // At level 1 GetEarnedPoints counts nothing as spent.
            upgrade.level = 1;
        }
        OnSetCompanyUpgradesLevels();
    }

    private void OnSetCompanyUpgradesLevels()
    {
        Singleton<Production>.Instance.UpdateCarPrices();
    }

    private void Start()
    {
        // Titles must match the names the server stores, because saved levels are matched by
        // title. Lookups elsewhere go by type, so the order of these calls does not matter.
        upgrades.Add(new CompanyUpgrade(CompanyUpgradeType.CheaperRawMaterials, "Tańsze surowce", "Zmniejsz cenę surowców o: {0}%", 8, -5, 1, UpgradePriceType.EachSubsequentAmountOfCrystalsAddedOne));
        upgrades.Add(new CompanyUpgrade(CompanyUpgradeType.FasterCarSelling, "Szybsza sprzedaż samochodów", "Przyśpiesz sprzedaż o: {0}%", 10, -3, 1, UpgradePriceType.EachSubsequentAmountOfCrystalsAddedOne));
        upgrades.Add(new CompanyUpgrade(CompanyUpgradeType.SellingCarsAtHigherPrices, "Droższa sprzedaż samochodów", "Zwiększ cenę o: {0}%", 4, 5, 3, UpgradePriceType.EachSubsequentAmountOfCrystalsAddedOne));
        upgrades.Add(new CompanyUpgrade(CompanyUpgradeType.LargerCompanysHeadOffice, "Większa siedziba spółki", "Powiększ spółkę o: {0}", 15, 2, 1, UpgradePriceType.FixedNumberOfPoints));
        upgrades.Add(new CompanyUpgrade(CompanyUpgradeType.MoreFans, "Więcej fanów", "Zwiększ ilość fanów z zadań o: {0}%", 20, 10, 1, UpgradePriceType.FixedNumberOfPoints));
        upgrades.Add(new CompanyUpgrade(CompanyUpgradeType.HigherStandAccuracy, "Większa jakość wykonania", "Zwiększ jakość podzespołów o: {0}%", 5, 2, 1, UpgradePriceType.EachSubsequentAmountOfCrystalsAddedOne));
        upgrades.Add(new CompanyUpgrade(CompanyUpgradeType.BetterCandidatesForJobs, "Lepsi kandydaci do pracy", "Zwiększ renomę spółki o: {0}%", 10, 1, 1, UpgradePriceType.EachSubsequentAmountOfCrystalsAddedOne));
        upgrades.Add(new CompanyUpgrade(CompanyUpgradeType.FasterManufacturing, "Szybsza produkcja", "Zwiększ produkcję o: {0}%", 15, 1, 2, UpgradePriceType.FixedNumberOfPoints));
        // The fetch comes after the list is built, so the saved levels have upgrades to land on.
        GetCompanyUpgrades();
    }

    private bool HasEnoughPoints(int price)
    {
        return Singleton<Company>.Instance.companyDetails.points >= price;
    }

    private bool IsPresidentOrRightHandMan()
    {
        // The rank is stored as a string and compared against the enum names.
        return Singleton<Company>.Instance.player.rank == MemberRank.Prezes.ToString()
            || Singleton<Company>.Instance.player.rank == MemberRank.ZastepcaPrezesa.ToString();
    }
}
