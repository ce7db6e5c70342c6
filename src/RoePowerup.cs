/*
 * Activating the powerup either sells a random fraction of cars at once and prepares the next
 * powerup, or passes this powerup to PowerupBonuses; either way the powerup sound plays.
 */
using UnityEngine;

public class RoePowerup : DefaultPowerup
{
	public Sprite icon;

	public int duration;

	public string bonusDescription;

	public RoePowerupType roePowerupType;

	public float bonusFactor;

	private const float MinShareOfCarsSold = 0.1f;

	private const float MaxShareOfCarsSold = 0.3f;

	public static bool fasterCarsSellingPowerupIsOn;

	public static bool moreExpensiveCarsPowerupIsOn;

	public static bool fasterCarsProductionPowerupIsOn;

	private void Awake()
	{
		powerupName = "Roe";
		bubbleTransforms = PowerupsController.roePositions;
	}

	protected override void OnActivateBonus()
	{
		if (roePowerupType == RoePowerupType.InstantSellCars)
		{
			// The float overload of Random.Range includes both ends, so the argument lies between
			// 0.1 and 0.3.
			Singleton<CarSeller>.Instance.SellCars(Random.Range(MinShareOfCarsSold, MaxShareOfCarsSold));
			PrepareNext();
		}
		else
		{
			Singleton<PowerupBonuses>.Instance.ActivateRoeBonus(this);
		}
		Singleton<Sounds>.Instance.PlaySound(SoundName.PowerUp);
	}
}
