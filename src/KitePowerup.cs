/*
 * Activating this kite power-up either adds a random number of fans and calls PrepareNext, or
 * passes the kite to the shared PowerupBonuses handler; both paths then play the power-up sound.
 */
using UnityEngine;

public class KitePowerup : DefaultPowerup
{
	public Sprite icon;

	public int duration;

	public string bonusDescription;

	public KitePowerupType kitePowerupType;

	public float bonusFactor;

	private const int kAddFansMin = 5;

	private const int kAddFansMax = 25;

	public static bool cheaperBuildingsUpgradePowerupIsOn = false;

	public static bool cheaperRawMaterialsPowerupIsOn;

	public static bool higherTapPowerPowerupIsOn;

	private void Awake()
	{
		base.powerupName = "Kite";
		base.bubbleTransforms = PowerupsController.kitePositions;
	}

	protected override void OnActivateBonus()
	{
		// Every kite type except MoreFans goes to PowerupBonuses, which receives this instance.
		if (kitePowerupType != KitePowerupType.MoreFans)
		{
			Singleton<PowerupBonuses>.Instance.ActivateKiteBonus(this);
		}
		else
		{
			// Unity's integer Random.Range excludes its maximum, so this adds 5 to 24 fans.
			int amount = Random.Range(kAddFansMin, kAddFansMax);
			Player.AddFans(amount);
			PrepareNext();
		}
		Singleton<Sounds>.Instance.PlaySound(SoundName.PowerUp);
	}
}
