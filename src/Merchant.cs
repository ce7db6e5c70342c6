/*
 * Schedules a merchant animation and shows it when that time comes. Start takes the player's
 * MerchantData, picks a first appearance time once, then checks every minute; the animation
 * appears when the stored time has passed, none is shown and at least eight cars are parked.
 * Clicking the animation opens the merchant panel; removing cars or hiding it moves the time
 * later. Each new time is saved through the player.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Merchant : Singleton<Merchant>
{
    private int parking_cars_required = 8;
    private double display_animation_every_hours = 8;
    private double postpone_minutes_if_too_few_parking_cars = 30;

	private GameObject merchantAnimation;

	const float CHECK_EVERY_SECONDS = 60f;
	public MerchantData data;

	private DateTime nextDateTimeOfAppearance { get { return data.nextDateTimeOfAppearance; } }
	private bool dateWasSelected { get { return data.dateWasSelected; } }
	// Use this for initialization
	void Start ()
	{
		data = Singleton<Player>.Instance.merchantData;  
		if(dateWasSelected == false)
        {
			// The flag is set before saving, so it is stored together with the first appearance
			// time.
			data.dateWasSelected = true;
			SetNextDateTimeOfAppearance(GetNextDateTimeOfAppearance());
        }
		StartCoroutine(ShowCoroutine());
	}

	private IEnumerator ShowCoroutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(CHECK_EVERY_SECONDS);

			if (IsItTimeToDisplay() && !AnimationIsVisible() && IsEnoughParkingCars())
			{
				ShowAnimation();
			}
		}
	}


	bool IsItTimeToDisplay()
	{
		return nextDateTimeOfAppearance < Singleton<Player>.Instance.dateTime;
	}

	void SetNextDateTimeOfAppearance(DateTime dateTime)
    {
		data.nextDateTimeOfAppearance = dateTime;
		Singleton<Player>.Instance.SaveMerchant(data);
	}

	DateTime GetNextDateTimeOfAppearance()
	{
		DateTime dateTime = Singleton<Player>.Instance.dateTime;
		dateTime = dateTime.AddHours(display_animation_every_hours - 1);
		// Adds seven hours, keeps that hour and draws a minute from 0 to 59. At 10:25 the next
		// appearance falls between 17:00 and 17:59.
		return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, UnityEngine.Random.Range(0, 60), 0);
	}

	bool IsEnoughParkingCars()
	{
		return Singleton<Parking>.Instance.data.parkingCars.Count >= parking_cars_required;
	}

	public bool AnimationIsVisible()
    {
		return merchantAnimation != null;
    }

	private void ShowAnimation()
	{
		merchantAnimation = (GameObject)Instantiate(Resources.Load("Animations/Mechant animation"), transform);

		foreach (Transform child in merchantAnimation.transform)
		{
			child.gameObject.GetComponent<Button>().onClick.AddListener(ShowPanel);
		}

		Singleton<Sounds>.Instance.PlaySound(SoundName.Merchant);
	}

	public void OnCarWasRemoved()
	{
		if (IsEnoughParkingCars() == false)
		{
			DestroyAnimation();
			// Postpones from the stored time, not from now. A stored 12:00 becomes 12:30 even if
			// it is already 13:00.
			SetNextDateTimeOfAppearance(nextDateTimeOfAppearance.AddMinutes(postpone_minutes_if_too_few_parking_cars));
		}
	}

	public void Hide()
	{
		DestroyAnimation();

		// Subtracting the position from itself sets it to zero, undoing any
		// MoveAnimationToTheRight shift.
		transform.localPosition-=transform.localPosition;
		SetNextDateTimeOfAppearance(GetNextDateTimeOfAppearance());
	}

	private void DestroyAnimation()
    {
		Destroy(merchantAnimation);
		// Destroy is deferred, so the field is cleared at once to let AnimationIsVisible return
		// false straight away.
		merchantAnimation = null;
	}

	public void MoveAnimationToTheRight()
	{
		// The shift is 160 minus (1 − aspectDiffrence) × 130. It is 160 when aspectDiffrence is 1
		// and 30 when it is 0.
		float aspectDiffrence = (1f - Singleton<TransformWorldPositionToRectTransformPosition>.Instance.aspectDiffrence) * 130f;

		transform.localPosition += new Vector3((160f - aspectDiffrence), 0f, 0f);
	}

	public void ShowPanel()
	{
		try
		{
			if (!Singleton<PanelManager>.Instance.IsPanelVisible(Panel.Merchant))
			{
				MoveAnimationToTheRight();

				Singleton<MerchantPanel>.Instance.ShowPanel();
			}
		}
		catch
		{
			DestroyAnimation();
			Singleton<ReportProblem>.Instance.ReportKnownProblem(Problem.ParkingCars);
		}
	}
}
