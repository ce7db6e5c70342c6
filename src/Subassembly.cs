/*
 * Moves one vehicle sprite along a fixed list of waypoints on a production line. At each arrival
 * it decides whether to hand the vehicle to a stand, to the quality control stand or to parking,
 * or to sell it early. All progress lives in the data object, which the properties read; it is
 * saved through Player whenever the target waypoint changes or the vehicle is removed. The
 * waypoint index encodes the route: 1 and 3–5 are stands, 2 and 6 are turns, 7 is the final stand,
 * 8 is quality control and 9 is the end. UpgradeCompleted either advances the vehicle or marks the
 * remaining stands as skipped.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Production_line.OfflineIncome;
using Fabric.Crashlytics;
using TMPro;
using UnityEngine;

public class Subassembly : MonoBehaviour
{
    private long priceOfMaterials => data.priceOfMaterials;

    [HideInInspector]
    public SubassemblyData data = new SubassemblyData();

    public List<Transform> waypoints;
    public List<Sprite> spritesFullCarUpgrade;
    public List<bool> flipXFullCarUpgrade;
    public List<Sprite> spritesWhenStandWasSkipped;
    public float speed;
    public SpriteRenderer spriteRenderer;

    #region automaticProperties

    private void ShowPrice(long amount)
    {
        transform.Find("Canvas/Text").GetComponent<TextMeshProUGUI>().text =
            DisplayedAmount.GetDisplayedAmount(amount);
    }

    #endregion


    private int targetWaypoint => data.targetWaypoint;
    private bool skipRestOfStands => data.skipRestOfStands;
    [HideInInspector] public SubassemblyState state => data.state;

    [HideInInspector] public int upgradeLevel => data.upgradeLevel;

    public int idealPoints => data.idealPoints;
    [HideInInspector] public CarInformation carInformation => data.carInformation;

    #region nonAutomaticProperties

    /// <summary>
    /// Waypoint 7 has no case of its own in GetStand, so it falls through to stands[4].
    /// </summary>
    private bool CurrentWaypointIsFinalStand() => targetWaypoint == 7;
    private bool CurrentWaypointIsQualityControl() => targetWaypoint == 8;

    /// <summary>
    /// upgradeLevel doubles as the index of the next stand. An index past the end of the list
    /// counts as not built.
    /// </summary>
    private bool NextStandWasBuilt()
    {
        if (upgradeLevel >= Singleton<ProductionController>.Instance.stands.Count)
        {
            return false;
        }

        StandState state = Singleton<ProductionController>.Instance.stands[upgradeLevel].state;

        return state != StandState.Available && state != StandState.Building;
    }

    /// <summary>
    /// In UpgradeCompleted this runs only after NextStandWasBuilt returned true, because the ||
    /// there short-circuits.
    /// </summary>
    private bool NextStandHasMaterials()
    {
        return Singleton<ProductionController>.Instance.stands[upgradeLevel].state != StandState.NoMaterials;
    }

    /// <summary>
    /// Checks every stand from upgradeLevel up to numberOfStands. It returns true only when none of
    /// them is in Production.
    /// </summary>
    bool RestOfStandsIsEmpty()
    {
        for (int i = upgradeLevel; i < Singleton<ProductionController>.Instance.numberOfStands; i++)
        {
            if (Singleton<ProductionController>.Instance.stands[i].state == StandState.Production)
            {
                return false;
            }
        }

        return true;
    }

    bool NextStandIsReady()
    {
        if (upgradeLevel >= Singleton<ProductionController>.Instance.stands.Count)
        {
            return false;
        }

        StandState state = Singleton<ProductionController>.Instance.stands[upgradeLevel].state;

        return state == StandState.Ready;
    }

    bool NextStandIsFinal() => targetWaypoint == 7;


    private bool WaypointIsNotStand() => CurrentWaypointIsFirstTurn() || CurrentWaypointIsSecondTurn();
    private bool NoMoreWaypoints() => targetWaypoint == 9;

    private bool CurrentWaypointIsFirstTurn() => targetWaypoint == 2;
    private bool CurrentWaypointIsSecondTurn() => targetWaypoint == 6;
    private bool CurrentWaypointIsFirstStand() => targetWaypoint == 1;
    private bool CurrentWaypointIsFourthStand() => targetWaypoint == 5;

    #endregion

    /// <summary>
    /// Maps a waypoint to a stand: 1 gives stands[0], and 3 to 5 give stands[targetWaypoint - 2].
    /// For example, 4 gives stands[2]. Any other waypoint gives stands[4].
    /// </summary>
    public Stand GetStand()
    {
        if (targetWaypoint == 1)
        {
            return Singleton<ProductionController>.Instance.stands[0];
        }

        if (targetWaypoint >= 3 && targetWaypoint <= 5)
        {
            return Singleton<ProductionController>.Instance.stands[targetWaypoint - 2];
        }

        return Singleton<ProductionController>.Instance.stands[4];
    }

    /// <summary>
    /// Runs as a coroutine. When isRepeat is true, the vehicle snaps to the waypoint in one step
    /// instead of animating, and the flag is also passed on to the stand.
    /// </summary>
    private IEnumerator Move(float speed, bool isRepeat)
    {
        if (CurrentWaypointIsQualityControl())
        {
            int sortingOrder = 103;
            spriteRenderer.sortingOrder = sortingOrder;
        }

        // MoveToNextWaypoint has already incremented targetWaypoint, so this is the new
        // destination.
        Vector3 nextPos = waypoints[targetWaypoint].position;

        if (!isRepeat)
        {
            data.state = SubassemblyState.Moving;

            // MoveTowards lands exactly on the target once the remaining distance is within one
            // step, so this equality loop ends.
            while (transform.position != nextPos)
            {
                transform.position = Vector3.MoveTowards(transform.position, nextPos, speed * Time.deltaTime);
                yield return null;
            }
        }
        else
        {
            transform.position = nextPos;
        }

        if (NoMoreWaypoints())
        {
            // Vehicles that skipped stands are not parked. They were already paid when they
            // reached the final stand.
            if (!skipRestOfStands)
            {
                Singleton<Parking>.Instance.CreateParkingCar(this);
            }

            // The entry is removed from the saved list and saved before Destroy, so it is not
            // restored on the next load.
            Singleton<Subassemblies>.Instance.data.subassemblies.Remove(data);
            Singleton<Player>.Instance.SaveSubassemblies(Singleton<Subassemblies>.Instance.data);

            Destroy(gameObject);

            Singleton<Bankruptcy>.Instance.OnMoneyAmountChanged();
        }
        else if (WaypointIsNotStand() || skipRestOfStands)
        {
            // When skipping, the sprite changes only at the second turn, using the skipped-stand
            // set. Otherwise (a plain turn, or the first turn while skipping), the full-upgrade
            // sprite for this waypoint is used.
            if (skipRestOfStands && !CurrentWaypointIsFirstTurn())
            {
                if (CurrentWaypointIsSecondTurn())
                {
                    UpdateAppearanceWhenStandWasSkipped();
                }
            }
            else
            {
                UpdateAppearanceFullUpgrade();
            }


            // A skipping vehicle is paid on reaching the final stand. The price comes from data,
            // is adjusted by CarSeller, is added to the player's money and is shown on its label.
            // wasPaid records that this happened.
            if (CurrentWaypointIsFinalStand() && skipRestOfStands)
            {
                long priceForNextStand = data.GetPrice();
                Singleton<PaymentAnimation>.Instance.DoNotShowNextAnimation();
                priceForNextStand = Singleton<CarSeller>.Instance.GetCarOrSubassemblyPrice(priceForNextStand);
                Player.AddMoney(priceForNextStand);
                data.wasPaid = true;

                ShowPrice(priceForNextStand);
                StartCoroutine(Singleton<TopBarPaymentAnimation>.Instance.Show(gameObject, AnimationSprite.Money, false, false));
            }

            // A turn or a skipped stand is never a stop, so the vehicle continues at once.
            MoveToNextWaypoint(false);
        }
        else if (CurrentWaypointIsQualityControl())
        {
            StartCoroutine(Singleton<QualityControlStand>.Instance.StartWork(this));
        }
        else
        {
            Stand stand = GetStand();
            // If the stand is free, the vehicle is handed over and marked Upgrading. If it is
            // occupied, the vehicle is sold at its current price and removed from the line.
            if (stand.subassembly == null)
            {
                GetStand().SubassemblyArrived(this, isRepeat);
                data.state = SubassemblyState.Upgrading;
                Singleton<Player>.Instance.SaveSubassemblies(Singleton<Subassemblies>.Instance.data);
            }
            else
            {
                Singleton<PaymentAnimation>.Instance.DoNotShowNextAnimation();
                Player.AddMoney(data.GetPrice());
                Singleton<Subassemblies>.Instance.data.subassemblies.Remove(data);
                Singleton<Player>.Instance.SaveSubassemblies(Singleton<Subassemblies>.Instance.data);
                Destroy(gameObject);
            }
        }
    }

    public void MoveToNextWaypoint(bool isRepeat)
    {
        // The increment happens before Move starts, because Move reads targetWaypoint for its
        // destination. Speed is scaled by OfflineIncomeManager.timeScale.
        spriteRenderer.enabled = true;

        data.targetWaypoint++;
        StartCoroutine(Move(speed * OfflineIncomeManager.timeScale, isRepeat));
        Singleton<Player>.Instance.SaveSubassemblies(Singleton<Subassemblies>.Instance.data);
    }

    /// <summary>
    /// Sets the sprite from upgradeLevel alone, picking index 0, 2, 3 or 5. The flip depends on the
    /// current waypoint. Any other upgradeLevel leaves the sprite unchanged.
    /// </summary>
    public void UpdateSavedAppearanceFullUpgrade()
    {
        if (upgradeLevel == 1)
        {
            spriteRenderer.sprite = spritesFullCarUpgrade[0];
            if (!CurrentWaypointIsFirstStand())
            {
                spriteRenderer.flipX = true;
            }
        }
        else if (upgradeLevel == 2)
        {
            spriteRenderer.sprite = spritesFullCarUpgrade[2];
        }
        else if (upgradeLevel == 3)
        {
            spriteRenderer.sprite = spritesFullCarUpgrade[3];
        }
        else if (upgradeLevel == 4)
        {
            spriteRenderer.sprite = spritesFullCarUpgrade[5];
            if (CurrentWaypointIsFourthStand())
            {
                spriteRenderer.flipX = true;
            }
        }
    }


    private void UpdateAppearanceWhenStandWasSkipped()
    {
        try
        {
            // An upgradeLevel of 0 gives index -1 and throws. The exception is reported to
            // Crashlytics and the sprite stays as it was.
            spriteRenderer.sprite = spritesWhenStandWasSkipped[upgradeLevel - 1];
            spriteRenderer.flipX = false;
        }
        catch (System.Exception e)
        {
            Crashlytics.RecordCustomException(e.Message, "Upgrade level: " + upgradeLevel, e.StackTrace);
        }
    }

    public void UpdateAppearanceFullUpgrade()
    {
        // Indexes by targetWaypoint - 1. With 6 sprites, waypoint 4 uses index 3. Waypoint 7 gives
        // 6, which equals the count, so the car's own sprite is loaded. Higher waypoints change
        // nothing.
        if (targetWaypoint - 1 < spritesFullCarUpgrade.Count)
        {
            spriteRenderer.sprite = spritesFullCarUpgrade[targetWaypoint - 1];
            spriteRenderer.flipX = flipXFullCarUpgrade[targetWaypoint - 1];
        }
        else if (targetWaypoint - 1 == spritesFullCarUpgrade.Count)
        {
            spriteRenderer.sprite = GetCarSprite();
            spriteRenderer.flipX = true;
        }
    }

    private Sprite GetCarSprite()
    {
        Sprite[] sprite = Resources.LoadAll<Sprite>("Sprites/Cars");
        // Expects two sprites per car in the loaded array. For example, id 3 picks index 6.
        int spriteNumber = carInformation.id * 2;
        return sprite[spriteNumber];
    }

    public int GetTapsNeeded()
    {
        // Multiplies the base taps by the acceleration factor. Convert.ToInt32 rounds a midpoint
        // to the nearest even number, so 2.5 becomes 2.
        return System.Convert.ToInt32(carInformation.features[CarParams.Taps] * carInformation.AccelerationOfConstructionTime());
    }

    public bool UpgradeCompleted(bool needToAddIdealPoints, long materialPrice)
    {
        // idealPoints is capped at numberOfStands.
        if (needToAddIdealPoints && data.idealPoints < Singleton<ProductionController>.Instance.numberOfStands)
        {
            data.idealPoints++;
        }

        bool needToShowUpgradeStateOverlay = false;

        // The material cost accumulates even when the vehicle stays at the stand.
        data.priceOfMaterials += materialPrice;

        // The vehicle advances when the next stop is the final stand and quality control is empty,
        // or when the next stand is Ready. Only trips toward the final stand count toward the
        // BuildCar achievement.
        if ((NextStandIsFinal() && Singleton<QualityControlStand>.Instance.IsEmpty()) ||
            NextStandIsReady())
        {
            if (NextStandIsFinal())
            {
                Singleton<Achievements>.Instance.AddAmountToAchievement(1,
                    AchievementType.BuildCar);
            }

            needToShowUpgradeStateOverlay = true;
            MoveToNextWaypoint(false);
        }
        else if (!NextStandIsFinal())
        {
            // Because && binds tighter than ||, the rest is skipped when the next stand is not
            // built, or when it lacks materials and no later stand is producing. If the final
            // stand is next but quality control is busy, the vehicle stays and this returns false.
            if (!NextStandWasBuilt() || !NextStandHasMaterials() && RestOfStandsIsEmpty())
            {
                needToShowUpgradeStateOverlay = true;
                data.skipRestOfStands = true;
                MoveToNextWaypoint(false);
            }
        }

        return needToShowUpgradeStateOverlay;
    }
}
