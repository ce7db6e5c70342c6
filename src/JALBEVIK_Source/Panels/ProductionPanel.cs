using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ProductionPanel : Singleton<ProductionPanel>
{
    private delegate void AddLevelDelegate();

    public void AddLevelOfFans(long requiredMoney, long requiredCommerce, string titleOfPremiuim)
    {
        AddLevelDelegate d =  delegate()
        {
            Player.SubtractCommerceXP(requiredCommerce);
            Player.SubtractMoney(requiredMoney);

            Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.FansBattleRequirements);
            Singleton<Sounds>.Instance.PlaySound(SoundName.BuildingOrUpgradingStarted);
        };

        if (requiredMoney > Player.Money)
        {
            Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.FansBattleRequirements);
            Singleton<Sounds>.Instance.PlaySound(SoundName.CountryPriceIsTooHigh);
        }
        else
        {
            if (requiredCommerce > Player.CommerceXP)
            {
                Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.FansBattleRequirements);
                Singleton<Sounds>.Instance.PlaySound(SoundName.LowCommerceLevel);
            }
            else
            {
                d();
            }
        }
    }

    public IEnumerator TimerOfConstruction(DateTime dateWhenWillBuilded, Text text, float fullDurationInSeconds, 
        Slider timerBar)
    {
        TimeSpan timeLeft;
        float timerNumber;
        while (Player.DateTimeUtcNow() < dateWhenWillBuilded && text != null)
        {
            timeLeft = dateWhenWillBuilded - Player.DateTimeUtcNow();
            timerNumber = (float)timeLeft.TotalSeconds / fullDurationInSeconds;
            timerBar.value = 1 - timerNumber;
            text.text = DisplayedLeftTime.WithoutSquareBracketsAndWithoutZeros((float)timeLeft.TotalSeconds);
            yield return new WaitForSeconds(timeUpdatingScreen);
        }
    }

    public void BuyTankOfGas(int indexOfPlace, long money)
    {
            Player.Garage.Places[indexOfPlace].TankOfGas = Consumable.MaxPercantage;
            Player.SubtractMoney(money);
            Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.CarsInGarageWithoutInventory);
            Singleton<Sounds>.Instance.PlaySound(SoundName.BuildingOrUpgradingStarted);
    }
}
