using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProductionLineTests
{
	[Fact]
	public void BuildingAStandTakesTheMoneyRunsTheTimerAndRevealsTheNextStand()
	{
		GameRun.NewPlayer();
		Stand first = ProductionController.Instance.GetStand(1);
		Assert.Equal(StandState.Available, first.state);
		ulong money = Player.Instance.money;

		Button construct = ShowBuildPanel(first).Find("Construct button").GetComponent<Button>();
		Assert.True(construct.interactable);
		construct.onClick.Invoke();
		GameRun.Frames(2);
		Assert.Equal(money - (ulong)first.buildingPrice, Player.Instance.money);
		Assert.Equal(StandState.Building, first.state);

		GameRun.Seconds(first.finalBuildingTimeInSeconds + 1);
		Assert.True(first.WasBuilt());
		Assert.Equal(StandState.Available, ProductionController.Instance.GetStand(2).state);
		Assert.Equal(StandState.Hidden, ProductionController.Instance.GetStand(3).state);
		Assert.Contains("\"buildingInProgress\":false", SaveGame.GetString("productionController"));
	}

	[Fact]
	public void ABuildIsCutByAnAdAndSkippedForCrystals()
	{
		GameRun.NewPlayer();
		Stand first = ProductionController.Instance.GetStand(1);
		ShowBuildPanel(first).Find("Construct button").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		Transform timer = Shown(first.appearance.timer.transform, "Build or upgrade timer");

		float passed = first.buildingTimePassed;
		timer.Find("Reduce by 45% button").GetComponent<Button>().onClick.Invoke();
		Assert.InRange(first.buildingTimePassed - passed, 0.44f * first.finalBuildingTimeInSeconds, 0.46f * first.finalBuildingTimeInSeconds);

		long crystals = Player.Instance.crystals;
		timer.Find("Skip currency button").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(2);
		Assert.True(Player.Instance.crystals < crystals);
		Assert.True(first.WasBuilt());
	}

	[Fact]
	public void WithoutEnoughMoneyTheBuildButtonIsDisabled()
	{
		GameRun.NewPlayer();
		Stand first = ProductionController.Instance.GetStand(1);
		Player.SubtractMoney(Convert.ToUInt64(Player.Instance.money - (ulong)first.buildingPrice + 1));
		Assert.False(ShowBuildPanel(first).Find("Construct button").GetComponent<Button>().interactable);
		Assert.Equal(StandState.Available, first.state);
	}

	[Fact]
	public void BoughtMaterialsGoToTheStorehouseAndTapsWorkThePartAtTheStand()
	{
		GameRun.NewPlayer();
		Stand first = BuildFirstStand();
		ulong money = Player.Instance.money;

		RawMaterials.Instance.ShowPanel(true);
		GameRun.Frames(1);
		Transform material = Shown(RawMaterials.Instance.transform, "Panel container").Find("Scroll rect/Mask/Content").GetChild(0).Find("Can buy or sell raw material");
		material.Find("Buttons/Buy").GetComponent<Button>().onClick.Invoke();
		GameRun.Frames(1);
		Assert.Equal(money - (ulong)Storehouse.Instance.rawMaterials[0].price, Player.Instance.money);
		Assert.Equal(1, Storehouse.Instance.GetMaterialsOnStand(1));
		Assert.Contains("\"rawMaterials\":{\"1\":1}", SaveGame.GetString("storehouse"));

		GameRun.Seconds(15);
		Assert.Equal(StandState.Production, first.state);
		Assert.Equal(0, Storehouse.Instance.GetMaterialsOnStand(1));
		Subassembly part = first.subassembly;
		for (int i = 0; i < 100 && part.upgradeLevel < 1; i++)
			first.TapByPlayer();
		Assert.Equal(1, part.upgradeLevel);
		Assert.Equal(1, first.unitsProduced);
	}

	static Stand BuildFirstStand()
	{
		Stand first = ProductionController.Instance.GetStand(1);
		ShowBuildPanel(first).Find("Construct button").GetComponent<Button>().onClick.Invoke();
		GameRun.Seconds(first.finalBuildingTimeInSeconds + 1);
		return first;
	}

	static Transform ShowBuildPanel(Stand stand)
	{
		BuildOrUpgradeStandPanel panel = UnityEngine.Object.FindObjectOfType<BuildOrUpgradeStandPanel>();
		panel.ShowBuildPanel(stand);
		GameRun.Frames(1);
		return Shown(panel.transform, "Build stand");
	}

	static Transform Shown(Transform owner, string prefab)
	{
		Transform found = null;
		foreach (Transform child in owner)
			if (child.name == prefab + "(Clone)" && child.gameObject.activeInHierarchy) found = child;
		Assert.NotNull(found);
		return found;
	}
}
