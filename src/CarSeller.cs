/*
 * Runs one timed car sale at a time from the parking lot and saves its progress so that a sale can
 * resume after a reload. Start loads the saved seller state, then either resumes the saved car or
 * picks a random one. The coroutine shrinks the car's selling time once and counts down in
 * 0.1-second steps, pausing while the lot upgrades or the merchant panel is visible, and finally
 * marks the car to leave. Taps through SpeedUp build up a multiplier that the next step spends,
 * while SellCars sells a share of the lot at one car per second.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class CarSeller : Singleton<CarSeller>
{
    private ParkingCar curParkingCar;

    /// <summary>
    /// Tap count built up by SpeedUp. Each countdown step subtracts that many progress parts and
    /// then resets it to zero.
    /// </summary>
    private int multiplier;
    private ParkingAppearance parkingAppearance;
    private CarSellerData data = new CarSellerData();
    
    private float timeLeft => data.timeLeft;
    [HideInInspector] public bool isCurrentlySellingCar => data.isCurrentlySellingCar;


    public void Start()
    {
        parkingAppearance = Singleton<Parking>.Instance.appearance;
        // Replaces the default data with the saved data, so this must run before
        // StartOrContinueSelling reads nextCarId.
        data = Singleton<Player>.Instance.carSellerData;
        StartOrContinueSelling();
    }
    
    private void StartOrContinueSelling()
    {
        curParkingCar = Singleton<Parking>.Instance.parkingCars.FirstOrDefault(car => car.data.id == data.nextCarId);

        // A sale resumes only when the saved state says one was running and its car is still
        // parked. Otherwise a new sale starts if any car is present.
        if (data.isCurrentlySellingCar && curParkingCar != null)
        {
            StartCoroutine(StartOrContinueSelling(curParkingCar, false));
        }
        else if (Singleton<Parking>.Instance.parkingCars.Count > 0)
        {
            StartSellingNextCar();
        }
    }

    public void StartSellingNextCar()
    {
        // Stops a second coroutine from starting while the tracked car is still on the lot.
        if (isCurrentlySellingCar && Singleton<Parking>.Instance.parkingCars.Any(car => car.data.id == data.nextCarId)) return;

        curParkingCar = Singleton<Parking>.Instance.GetRandomCar();

        if (curParkingCar != null)
        {
            data.nextCarId = curParkingCar.id;
            StartCoroutine(StartOrContinueSelling(curParkingCar, true));
        }
    }
       
     public bool IsCurrentlySellingCar(ParkingCar parkingCar)
     => parkingCar.id == data.nextCarId;

    /// <summary>
    /// Продает машину, показывая прогресс продажи.
    /// </summary>
    /// <param name="currentParkingCar"> машина которая продается</param>
    /// <param name="startAnew">true - начать продажу заново, false - продолжить с сохраненным временем</param>
    /// <returns></returns>
    private IEnumerator StartOrContinueSelling(ParkingCar currentParkingCar, bool startAnew)
    {

        data.isCurrentlySellingCar = true;
        parkingAppearance.ShowProgressbar();
        yield return null;

        // This flag is saved with the seller data, so resuming after a reload does not shrink the
        // same car's time twice.
        if (!data.sellingTimeWasReduced)
        {
            currentParkingCar.data.sellingTime *=
                Bonuses.Instance.GetSpeedingUpCarSales()
                * CompanyUpgrades.Instance.GetUpgradeMultiplier(CompanyUpgradeType.FasterCarSelling, false)
                * PowerupsController.Instance.GetFasterCarsSellingFactor();

            data.sellingTimeWasReduced = true;
            Player.Instance.SaveParking(Parking.Instance.data);
        }

        if (startAnew)
            data.timeLeft = currentParkingCar.sellingTime;

        float timeStep = 0.1f, progressPart;
        float equilizeFactor = 3;
        // Each tap removes 3% of the total time. For example, a sellingTime of 20 gives a part of
        // 0.6, so a step with two taps cuts 0.1 + 1.2 seconds.
        progressPart = currentParkingCar.sellingTime / 100 * equilizeFactor;
        // Clamps saved time that is larger than the current selling time.
        if (timeLeft > currentParkingCar.sellingTime) data.timeLeft = currentParkingCar.sellingTime;

        while (timeLeft >= 0)
        {
            if (!Parking.Instance.upgradingInProgress && !MerchantPanel.Instance.isVisible)
            {
                data.timeLeft -= timeStep;
                data.timeLeft -= progressPart * multiplier;
                multiplier = 0;
                // Gives the percentage done. For example, 20 seconds in total with 15 left gives
                // 25.
                float newValue = (currentParkingCar.sellingTime - timeLeft) / currentParkingCar.sellingTime * 100;
                parkingAppearance.SetProgressbarValue(newValue);
            }
            // Progress is saved on every step, even while the countdown is paused.
            Player.Instance.SaveCarSeller(data);

            if (!OfflineIncomeManager.Instance.isSpeedUpOn())
            {
                yield return new WaitForSeconds(timeStep);
            }
            else
            {
                // In speed-up mode the coroutine waits out the remaining time scaled down, then
                // forces timeLeft below zero to end the loop.
                yield return new WaitForSeconds(timeLeft / OfflineIncomeManager.timeScale);
                data.timeLeft = -timeStep;
            }
        }

        // The flags are cleared before selling so that a later StartSellingNextCar passes its
        // guard.
        data.isCurrentlySellingCar = false;
        data.sellingTimeWasReduced = false;
        parkingAppearance.HideProgressbar();
        
        SellCar(currentParkingCar);
        Player.Instance.SaveParking(Parking.Instance.data);
        Player.Instance.SaveCarSeller(data);
    }

    public void SellCar(ParkingCar currentParkingCar)
    {
        currentParkingCar.data.state = ParkingCarState.WaitingToLeave;
        Parking.Instance.MoveSoldCarsAway();
        Achievements.Instance.AddAmountToAchievement(1, AchievementType.SellCar);
        // No sold sound is played during speed-up.
        if (!OfflineIncomeManager.Instance.isSpeedUpOn())
            Sounds.Instance.PlaySound(SoundName.CarSold);
    }

    public void SellCars(float percentOfCurrentCars)
    {
        StartCoroutine(SellCarsWithDelay(percentOfCurrentCars));
    }

    private IEnumerator SellCarsWithDelay(float percentOfCurrentCars)
    {
        // Convert.ToInt32 rounds half to even, so 25% of 10 cars (2.5) sells 2.
        var numberOfCarsToSell = System.Convert.ToInt32(percentOfCurrentCars * Parking.Instance.parkingCars.Count);
        float delayInSeconds = 1;

        for (int soldCarsCount = 0; soldCarsCount < numberOfCarsToSell; soldCarsCount++)
        {
            var curParkingCar = Parking.Instance.GetRandomCar(this.curParkingCar);
            if (curParkingCar != null)
            {
                SellCar(curParkingCar);
                yield return new WaitForSeconds(delayInSeconds);
            }
            else
            {
                // Ends early once no car is returned.
                break;
            }
        }
    }


    /// <summary>
    /// Applies the earnings bonus, then the powerup factor, and rounds the result to a long.
    /// </summary>
    public long GetCarOrSubassemblyPrice(long defaultValue)
    => System.Convert.ToInt64(Bonuses.Instance.GetBonusToEarningsPrice(defaultValue) * PowerupsController.Instance.GetMoreExpensiveCarsFactor());

    public void SpeedUp()
    {
        multiplier++;
        // Each tap adds 1 plus the rounded tap-power factor.
        multiplier += System.Convert.ToInt32(PowerupsController.Instance.GetHigherTapPowerFactor());
    }

    public void OnOfflineIncomeWasCalculated()
    {
        // Re-checks the saved sale once offline income has been applied.
        StartOrContinueSelling();
    }
}
