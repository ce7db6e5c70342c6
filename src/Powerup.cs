/*
 * Abstract Unity component base for powerups. It declares shared Inspector-set timing values and
 * show/hide coroutine fields, plus abstract steps for preparing, showing, hiding, animating,
 * timing and activating a bonus. It holds no logic or call order of its own; subclasses supply all
 * of it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public abstract class Powerup : MonoBehaviour 
{
	/// <summary>
	/// Public so other code can set it, but kept out of the Inspector so it is not edited there.
	/// </summary>
	[HideInInspector] public string powerupName;
	public string powerupId;

	/// <summary>
	/// SerializeField exposes these protected fields in the Inspector without making them public.
	/// </summary>
	[SerializeField]
	protected int displayDuration;

	[SerializeField]
	protected int frequencyMin;

	[SerializeField]
	protected int frequencyMax;

	protected GameObject powerupPrefabObj;
	protected IEnumerator waitToShowCoroutine;
	protected IEnumerator waitToHideCoroutine;

	protected List<Transform> bubbleTransforms;

	public abstract void Prepare();

	protected abstract void OnActivateBonus();
	protected abstract void SetRandomPosition();
	protected abstract void OnAboutToHide();
	protected abstract void OnHidden();
	protected abstract void PrepareNext();
	protected abstract void Show();
	protected abstract void Hide();
	protected abstract void LoadAnimation();
	protected abstract void UnloadAnimation();
	protected abstract float RandomizeTimeout();
	protected abstract IEnumerator WaitToShow();
	protected abstract IEnumerator WaitToHide();
}
