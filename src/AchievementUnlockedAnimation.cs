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
		GameObject gameObject = UnityEngine.Object.Instantiate(cupPrefab, base.transform);
		float num = 600f;
		AddXPosition(gameObject, UnityEngine.Random.Range(0f, num));
		gameObject.transform.SetSiblingIndex(0);
		Rigidbody2D component = gameObject.GetComponent<Rigidbody2D>();
		float num2 = 0.25f;
		float num3 = 0.5f;
		float num4 = 15000f;
		component.AddForceAtPosition(new Vector2(UnityEngine.Random.Range(0f - num2, num2), 1f) * num4, new Vector2(0f, UnityEngine.Random.Range(0f - num3, num3)), ForceMode2D.Force);
	}

	private void Start()
	{
		GameObject gameObject = base.transform.Find("Background").gameObject;
		background = gameObject.GetComponent<RectTransform>();
		gameObject.GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(CloseAnimation));
		cupPrefab = base.transform.Find("Cup").gameObject;
		float num = 113f;
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", num, "time", 0.75f, "onupdate", "UpdateBackgroundPosition", "oncomplete", "CupsAnimation"));
		StartCoroutine(Stop(5f));
	}

	private void OnDestroy()
	{
		isPlaying = false;
	}

	private void AddXPosition(GameObject cup, float x)
	{
		RectTransform component = cup.GetComponent<RectTransform>();
		component.offsetMin = new Vector2(x, 0f);
		component.offsetMax = new Vector2(x, 0f);
	}

	[System.Diagnostics.DebuggerHidden]
	private IEnumerator Stop(float delay)
	{
		yield return new WaitForSeconds(delay);
		isPlaying = false;
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
