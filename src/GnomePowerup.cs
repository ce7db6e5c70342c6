/*
 * Runs the gnome powerup's bonus: on activation a coroutine plays the crystal animation, spawns
 * copies of the prefab's first child, grants the crystals after a delay, then hides and prepares
 * the next powerup.
 */
using System.Collections;
using UnityEngine;

public class GnomePowerup : DefaultPowerup
{
	[SerializeField]
	private int _bonusCrystals;

	private GameObject _currencyCache;

	private GameObject _currency
	{
		get
		{
			// Looks up the prefab's first child once and caches it; the lookup is retried while
			// the prefab is still unset.
			if (_currencyCache == null && powerupPrefabObj!= null)
			{
				_currencyCache = powerupPrefabObj.transform.GetChild(0).gameObject;
			}
			return _currencyCache;
		}
	}

	private void Awake()
	{
		powerupName = "Gnome";
		bubbleTransforms = PowerupsController.gnomePositions;
	}

	protected override void OnActivateBonus()
	{
		StartCoroutine(ActivateBonus());
	}

	protected override void OnAboutToHide()
	{
	}

	private IEnumerator ActivateBonus()
	{
		powerupPrefabObj.GetComponent<Animator>().SetBool("showCrystal", true);
		// With 5 bonus crystals, four copies spawn 0.025 seconds apart; with 0 or 1, none spawn.
		for (int i = 0; i < _bonusCrystals - 1; i++)
		{
			yield return new WaitForSeconds(0.025f * Mathf.Min(1, _bonusCrystals));
			CurrencyAnimation();
		}
		yield return new WaitForSeconds(1.1f);
		Player.AddCrystals(_bonusCrystals);
		yield return new WaitForSeconds(0.3f);
		Hide();
		PrepareNext();
		Singleton<Sounds>.Instance.PlaySound(SoundName.PowerUp);
	}

	private void CurrencyAnimation()
	{
		GameObject currency = Object.Instantiate(_currency);
		Transform source = _currency.transform;
		// Each copy sits beside the original under the same parent and at its position.
		currency.transform.SetParent(source.parent);
		currency.transform.position = source.position;
		currency.SetActive(true);
	}
}
