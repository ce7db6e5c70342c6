/*
 * Plays a self-destroying achievement banner. On start it finds its Background and Cup children,
 * tweens the background's vertical offset from 0 to 113 over 0.75 seconds, then spawns cupsCount
 * cup copies at 0.1-second intervals and launches each upward with physics. The object destroys
 * itself after 5 seconds, or sooner when the background is clicked, and the static isPlaying flag
 * is cleared either way.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AchievementUnlockedAnimation : MonoBehaviour
{
	public static bool isPlaying;

	private RectTransform background;

	private GameObject cupPrefab;

	private int cupsCount = 10;

	private void UpdateBackgroundPosition(float position)
	{
		background.offsetMin = new Vector2(0f, position);
		background.offsetMax = new Vector2(0f, position);
	}

	[System.Diagnostics.DebuggerHidden]
	private IEnumerator CupsAnimation()
	{
		float delay = 0.1f;
		for (int i = 0; i < cupsCount; i++)
		{
			yield return new WaitForSeconds(delay);
			InstantiateCup();
		}
	}

	private void CloseAnimation()
	{
		StartCoroutine(Stop(0f));
	}

	private void InstantiateCup()
	{
		GameObject cup = UnityEngine.Object.Instantiate(cupPrefab, base.transform);
		AddXPosition(cup, UnityEngine.Random.Range(0f, 600f));
		// Index 0 draws each new cup behind its siblings, including the background.
		cup.transform.SetSiblingIndex(0);
		Rigidbody2D body = cup.GetComponent<Rigidbody2D>();
		// The push is mostly upward: the x jitter of ±0.25 times 15000 gives at most ±3750
		// sideways against 15000 up.
		body.AddForceAtPosition(new Vector2(UnityEngine.Random.Range(-0.25f, 0.25f), 1f) * 15000f, new Vector2(0f, UnityEngine.Random.Range(-0.5f, 0.5f)), ForceMode2D.Force);
	}

	private void Start()
	{
		GameObject backgroundObject = base.transform.Find("Background").gameObject;
		background = backgroundObject.GetComponent<RectTransform>();
		backgroundObject.GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(CloseAnimation));
		cupPrefab = base.transform.Find("Cup").gameObject;
		// iTween calls UpdateBackgroundPosition with each tweened value and calls CupsAnimation
		// when done, both by name, so renaming either method breaks the animation without a
		// compile error.
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 113f, "time", 0.75f, "onupdate", "UpdateBackgroundPosition", "oncomplete", "CupsAnimation"));
		StartCoroutine(Stop(5f));
	}

	private void OnDestroy()
	{
		isPlaying = false;
	}

	private void AddXPosition(GameObject cup, float x)
	{
		RectTransform cupRect = cup.GetComponent<RectTransform>();
		cupRect.offsetMin = new Vector2(x, 0f);
		cupRect.offsetMax = new Vector2(x, 0f);
	}

	[System.Diagnostics.DebuggerHidden]
	private IEnumerator Stop(float delay)
	{
		yield return new WaitForSeconds(delay);
		// OnDestroy also clears this flag, so it drops however the object is destroyed.
		isPlaying = false;
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
