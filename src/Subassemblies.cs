/*
 * Restores and spawns the subassemblies that move along the production line. On start it walks the
 * player's saved subassembly list: entries that skip the remaining stands are paid out if unpaid
 * and dropped, built ones are handed to the parking lot and dropped, and the rest get objects
 * again. A coroutine then counts down a preparation timer, updating the storehouse progress bar
 * and saving the remaining time on every tick, and then spawns a new subassembly. Each spawned
 * object is tracked by its data id so that RemoveSubassembly can destroy it later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Subassemblies : Singleton<Subassemblies> {
    public SubassembliesData data;
    public GameObject subassemblyPrefab;
    public Transform subassembliesContainer;
    /// <summary>
    /// Keyed by SubassemblyData.id; adding an id that is already present throws.
    /// </summary>
    public Dictionary<int, GameObject> subassembliesGameObjects = new Dictionary<int, GameObject> ();
    [HideInInspector]
    public bool upgradingIsInProgress;

    void Start () {
        data = Singleton<Player>.Instance.subassembliesData;
        // The count is read again on every pass, so after RemoveAt the decrement of i makes the
        // loop visit the item that slid into the same index.
        for (int i = 0; i < Singleton<Player>.Instance.subassembliesData.subassemblies.Count; i++)
        {
            SubassemblyData subassembly = data.subassemblies[i];
            // Swaps the loaded car information for the production lookup of the same id.
            subassembly.carInformation = Singleton<Production>.Instance.GetCarInformation(subassembly.carInformation.id);
            if (subassembly.skipRestOfStands)
            {
                if (!subassembly.wasPaid)
                {
                    // Unpaid subassemblies that skipped the remaining stands are credited their
                    // price once, without the payment animation.
                    Singleton<PaymentAnimation>.Instance.DoNotShowNextAnimation();
                    Player.AddMoney(subassembly.GetPrice());
                }
                data.subassemblies.RemoveAt(i);
                i--;
            }
            else if (subassembly.WasBuilt())
            {
                Singleton<Parking>.Instance.CreateParkingCar(subassembly);
                data.subassemblies.RemoveAt(i);
                i--;
            }
            else
            {
                CreateSubassembly(subassembly);
            }
        }

        // A positive timeLeft is a saved, unfinished preparation, which resumes after half a
        // second.
        if (data.timeLeft > 0)
        {
            StartCoroutine(CreateNewSubassembly(0.5f));
        }
    }

    private float preparationTime = 5f;

    #region states

    public IEnumerator CreateNewSubassembly (float defaultWaitTime = 0) {
        // No preparation starts while the storehouse progress bar is already active.
        var wouldShowAnimation = Singleton<Storehouse>.Instance.appearance.storehouseProgressbar.gameObject.activeInHierarchy;
        if (wouldShowAnimation) {
            yield break;
        }
        if(Singleton<Storehouse>.Instance.upgradingInProgress)
        {
            // Records that creation was skipped because the storehouse is upgrading.
            upgradingIsInProgress = true;
            yield break;
        }
        else if (defaultWaitTime > 0) {
            yield return new WaitForSeconds (defaultWaitTime);
        }
        upgradingIsInProgress = false;
        Singleton<ProductionController>.Instance.stands[0].ChangeState(StandState.Production);
        Singleton<Storehouse>.Instance.appearance.CreateNewSubassemblyStarted();

        float animationTime = 0.05f;
        // Example: preparationTime 5, timeScale 1 and a bonus factor of 0.8 give 4 seconds.
        float timeToWait =  preparationTime / OfflineIncomeManager.timeScale * Singleton<Bonuses>.Instance.GetReduceTimeOfProductPreparationInStorehouse();
        // Only a fresh start resets the timer; a resumed one keeps its saved remainder.
        if (data.timeLeft <= 0)
        {
            data.timeLeft = timeToWait;
        }
        while (data.timeLeft >= 0)
        {
            if (Singleton<OfflineIncomeManager>.Instance.isSpeedUpOn())
            {
                Singleton<Player>.Instance.SaveSubassemblies(data);
                // During speed-up the remainder is waited out in one step, and timeLeft is then
                // set negative so the next preparation starts fresh.
                yield return new WaitForSeconds(data.timeLeft / OfflineIncomeManager.timeScale);
                data.timeLeft = -timeToWait;
                break;
            }
            data.timeLeft -= animationTime;
            // Percentage done: with timeToWait 4 and timeLeft 1 the value is 75.
            var value = (timeToWait - data.timeLeft) / timeToWait * 100;
            Singleton<Storehouse>.Instance.appearance.storehouseProgressbar.SetValue(value);
            Singleton<Player>.Instance.SaveSubassemblies(data);
            yield return new WaitForSeconds(animationTime);
        }
        Singleton<Storehouse>.Instance.appearance.CreateNewSubassemblyFinished();
        CreateSubassembly();
    }

    private void CreateSubassembly () {
        GameObject newSubassembly = Instantiate (subassemblyPrefab,  subassemblyPrefab.transform.position, Quaternion.identity);
        newSubassembly.transform.SetParent (subassembliesContainer);
        Subassembly subassembly = newSubassembly.GetComponent<Subassembly>();

        subassembly.data.carInformation = Singleton<Production>.Instance.currentlyManufacturedCar;

        subassembly.MoveToNextWaypoint(false);
        // Ids come from a running counter, so they stay distinct after removals.
        subassembly.data.id = data.numberOfCreatedSubassemblies;
        data.numberOfCreatedSubassemblies++;
        data.subassemblies.Add(subassembly.data);
        Singleton<Player>.Instance.SaveSubassemblies(data);
        subassembliesGameObjects.Add(subassembly.data.id, newSubassembly);
    }

    private void CreateSubassembly(SubassemblyData loadedData)
    {
        GameObject newSubassembly = Instantiate(subassemblyPrefab, subassemblyPrefab.transform.position, Quaternion.identity);
        newSubassembly.transform.SetParent(subassembliesContainer);
        Subassembly subassembly = newSubassembly.GetComponent<Subassembly>();
        loadedData.targetWaypoint--;
        subassembly.data = loadedData;
        subassembly.data.carInformation = Singleton<Production>.Instance.GetCarInformation(subassembly.data.carInformation.id);
        subassembly.MoveToNextWaypoint(true);
        
        subassembly.UpdateSavedAppearanceFullUpgrade();
        subassembliesGameObjects.Add(loadedData.id, newSubassembly);
    }

    #endregion 

    public void Save ()
    {
        Singleton<Player>.Instance.SaveSubassemblies (data);
    }

    /// <summary>
    /// Throws if the id is not tracked, and it leaves the entry in data.subassemblies.
    /// </summary>
    public void RemoveSubassembly(int id)
    {
        Destroy(subassembliesGameObjects[id]);
        subassembliesGameObjects.Remove(id);
    }
}
