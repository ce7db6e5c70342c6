/*
 * Moves one car sprite between waypoints with iTween and keeps its persistent state in a
 * ParkingCarData, which the read-only properties forward to. Callers set a target with
 * SetNextWaypoint, which also turns the car and sets its draw order, then call Move. When the
 * tween ends, ArrivedToWaypoint removes the car at an away waypoint, parks it at a parking spot,
 * or marks it Ready and hands it back to ParkingDriver. The sprite is hidden whenever speed-up
 * mode is on.
 */
using System;
using UnityEngine;

public class ParkingCar : MonoBehaviour
{
	[HideInInspector]
	public ParkingCarData data = new ParkingCarData();

	public SpriteRenderer graphics;

	[NonSerialized]
	[HideInInspector]
	public Waypoint sourceWaypoint;

	[NonSerialized]
	[HideInInspector]
	public Waypoint targetWaypoint;

	[NonSerialized]
	[HideInInspector]
	public Waypoint parkingSpot;

	[NonSerialized]
	[HideInInspector]
	public bool soldToMerchant;

	/// <summary>
	/// Scaled by OfflineIncomeManager.timeScale each time Move starts, so a later change to the
	/// scale only affects the next leg.
	/// </summary>
	public float speed = 1.55555f;

	[HideInInspector]
	public int id => data.id;

	[HideInInspector]
	public int typeId => data.typeId;

	[HideInInspector]
	public ParkingCarState state => data.state;

	[HideInInspector]
	public bool isMovingAway => data.isMovingAway;

	[HideInInspector]
	public long price => data.price;

	[HideInInspector]
	public float sellingTime => data.sellingTime;

	private ParkingCarRotateDirection rotateDirection => data.rotateDirection;

	private void Start()
	{
		// The listener catches later speed-up toggles, and the direct call applies the current
		// mode at spawn.
		EventManager.AddListener("speedUpOnChanged", UpdateVisiblityOfSprite);
		UpdateVisiblityOfSprite();
	}

	public void Move()
	{
		data.state = ParkingCarState.Moving;
		// targetWaypoint must already be set through SetNextWaypoint.
		Vector3 position = targetWaypoint.transform.position;
		object[] parameter = new object[8]
		{
			"position",
			position,
			"speed",
			speed * OfflineIncomeManager.timeScale,
			"easetype",
			iTween.EaseType.linear,
			"oncomplete",
			"ArrivedToWaypoint"
		};
		iTween.MoveTo(base.gameObject, iTween.Hash(parameter));
	}

	internal void SetNextWaypoint(Waypoint waypoint)
	{
		targetWaypoint = waypoint;
		RotateCar(waypoint.transform.position);
		UpdateSortingOrder();
	}

	private void ArrivedToWaypoint()
	{
		targetWaypoint.lastDateTimeCarWasHere = DateTime.UtcNow;
		// Returns before any state change because the car is removed here.
		if (targetWaypoint.IsAwayWaypoint())
		{
			Singleton<Parking>.Instance.RemoveCar(this);
			return;
		}
		// A car that is leaving and passes over a parking spot is not parked but sent on as Ready.
		if (targetWaypoint.isParkingSpot && !isMovingAway)
		{
			sourceWaypoint = targetWaypoint;
			targetWaypoint = null;
			data.state = ParkingCarState.Parked;
			CarWasParked();
		}
		else
		{
			sourceWaypoint = targetWaypoint;
			targetWaypoint = null;
			data.state = ParkingCarState.Ready;
			Singleton<ParkingDriver>.Instance.MoveParkingCar(this, true);
		}
	}

	private void CarWasParked()
	{
		Singleton<Parking>.Instance.appearance.UpdateParkingIsFullLabel();
		Singleton<CarSeller>.Instance.StartSellingNextCar();
		Singleton<Player>.Instance.SaveParking(Singleton<Parking>.Instance.data);
		Singleton<Tutorial>.Instance.TryToShow(TutorialStep.CarParked, null, 0f);
	}

	public int GetParkingSpotNumber()
	{
		if (parkingSpot == null)
		{
			return -1;
		}
		return parkingSpot.GetParkingSpotNumber();
	}

	public void SetParkingSpot(Waypoint waypoint)
	{
		parkingSpot = waypoint;
		data.parkingSpotId = waypoint.id;
	}

	private void RotateCar(Vector3 targetPosition)
	{
		ParkingCarRotateDirection parkingCarRotateDirection = GetRotateDirection(targetPosition);
		// Only reloads the sprite when the facing actually changes.
		if (rotateDirection != parkingCarRotateDirection)
		{
			data.rotateDirection = parkingCarRotateDirection;
			UpdateSprite();
		}
	}

	private ParkingCarRotateDirection GetRotateDirection(Vector3 targetPosition)
	{
		if (state == ParkingCarState.WaitingToLeave)
		{
			return ParkingCarRotateDirection.Down;
		}
		// With the car at (0,0), a target at (2,-1) gives Right, (2,3) gives Up, and any target
		// with x ≤ 0 gives Down.
		if (base.transform.position.x - targetPosition.x < 0f)
		{
			if (base.transform.position.y - targetPosition.y > 0f)
			{
				return ParkingCarRotateDirection.Right;
			}
			return ParkingCarRotateDirection.Up;
		}
		return ParkingCarRotateDirection.Down;
	}

	/// <summary>
	/// The checks run in order, so a Ready car that is also moving away gets 2, not 4.
	/// </summary>
	public object MovingPriority()
	{
		if (state == ParkingCarState.Init)
		{
			return 1;
		}
		if (state == ParkingCarState.Ready)
		{
			return 2;
		}
		if (state == ParkingCarState.WaitingToLeave)
		{
			return 3;
		}
		if (isMovingAway)
		{
			return 4;
		}
		return 0;
	}

	public bool IsReadyToMove()
	{
		return state == ParkingCarState.Init || state == ParkingCarState.Ready || state == ParkingCarState.WaitingToLeave;
	}

	public void UpdateSprite()
	{
		Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/Cars");
		// Two sprites per type: for typeId 3, Up uses index 6 and the other directions use index
		// 7. Down and Up are drawn flipped, and Right is not.
		int spriteIndex = typeId * 2;
		spriteIndex = ((rotateDirection != ParkingCarRotateDirection.Up) ? (spriteIndex + 1) : spriteIndex);
		graphics.sprite = sprites[spriteIndex];
		graphics.flipX = (rotateDirection != ParkingCarRotateDirection.Right);
	}

	private void UpdateSortingOrder()
	{
		// For example, a sortingIndex of 5 gives sortingOrder 15. The value is also stored in
		// data.
		int sortingIndex = (targetWaypoint != null) ? targetWaypoint.sortingIndex : parkingSpot.sortingIndex;
		int sortingOrder = 10 + sortingIndex;
		graphics.sortingOrder = sortingOrder;
		data.sortingOrder = sortingOrder;
	}

	private void UpdateVisiblityOfSprite()
	{
		graphics.color = new Color(1f, 1f, 1f, Singleton<OfflineIncomeManager>.Instance.isSpeedUpOn() ? 0f : 1f);
	}
}
