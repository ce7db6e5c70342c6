/*
 * Animates a forklift delivery: when asked, it drives to a route end picked from the storehouse
 * level, swaps its carried box for a separate left box that slides down, then reverses to its
 * start and shows the carried box again. Each step is chained through iTween completion callbacks
 * and a coroutine, and isDriving blocks a new trip until the return finishes. Start must record
 * the start positions before the route end is moved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Forklift : Singleton<Forklift>
{
    public GameObject boxcarriedByForklift;
    public GameObject leftBox;

    private float speed = 0.85f;
    /// <summary>
    /// The left box sinks by this amount after being dropped off.
    /// </summary>
    private Vector3 leftBoxOffset = new Vector3(0, 0.03125f, 0);
    private float verticalSpeed = 0.05f;

    public GameObject routeEnd;
    public GameObject routeEndStorehouseLevelLowerThan20;
    public GameObject routeEndStorehouseLevelLowerThan40;
    public GameObject routeEndStorehouseGreaterEqual40;

    Vector3 startPosition;
    Vector3 leftBoxStartPosition;
    Vector3 leftBoxDestinationPosition;

    /// <summary>
    /// Computed once so the left box keeps the same place relative to whichever route end is
    /// active.
    /// </summary>
    Vector3 leftBoxOffsetFromRouteEnd;

    bool isDriving = false;

    private void Start()
    {
        startPosition = transform.position;
        leftBoxStartPosition = leftBox.transform.position;
        leftBoxDestinationPosition = leftBoxStartPosition - leftBoxOffset;
        leftBoxOffsetFromRouteEnd = leftBoxStartPosition - routeEnd.transform.position;
        UpdateRouteEndAndLeftBoxPosition();
    }

    public void UpdateRouteEndAndLeftBoxPosition()
    {
        // Uses level + 1, so level 19 already counts as 20 and takes the second branch.
        if (Storehouse.Instance.level + 1 < 20)
        {
            routeEnd.transform.position = routeEndStorehouseLevelLowerThan20.transform.position;
            
        } else if (Storehouse.Instance.level + 1 < 40)
        {
            routeEnd.transform.position = routeEndStorehouseLevelLowerThan40.transform.position;
        }
        else
        {
            routeEnd.transform.position = routeEndStorehouseGreaterEqual40.transform.position;
        }

        leftBoxStartPosition = routeEnd.transform.position + leftBoxOffsetFromRouteEnd;
        leftBoxDestinationPosition = leftBoxStartPosition - leftBoxOffset;
    }

    public void TryToDrive()
    {
        if (isDriving == false)
        {
            DriveForward();
        }
    }

    void DriveForward()
    {
        isDriving = true;
        // iTween calls the oncomplete method by its name string, so renaming ReachedStorehouse
        // stops the chain.
        iTween.MoveTo(gameObject, iTween.Hash("position", routeEnd.transform.position, 
                                               "speed", speed,
                                               "easetype", iTween.EaseType.easeOutCubic,
                                               "oncomplete", "ReachedStorehouse"));

    }

    void ReachedStorehouse()
    {
        LeaveBox();
        LowerBox();
    }

    void LeaveBox()
    {
        boxcarriedByForklift.SetActive(false);
        leftBox.SetActive(true);
    }


    void LowerBox()
    {
        // Reset before each tween so every drop lowers from the same height.
        leftBox.transform.position = leftBoxStartPosition;
        iTween.MoveTo(leftBox.gameObject, iTween.Hash("position", leftBoxDestinationPosition, 
                                                           "speed", verticalSpeed,
                                                           "easetype", iTween.EaseType.linear));
        // At 0.05 units per second the 0.03125 drop takes about 0.625 s, so the forklift starts
        // reversing while the box is still sinking.
        float delay = 0.4f;
        StartCoroutine(DriveBackward(delay));
    }

    IEnumerator DriveBackward(float delay)
    {
        yield return new WaitForSeconds(delay);

        iTween.MoveTo(gameObject, iTween.Hash("position", startPosition,
                                                   "speed", speed,
                                                   "easetype", iTween.EaseType.easeInCubic,
                                                   "oncomplete", "HideCarriedBox"));
    }

    void HideCarriedBox()
    {
        // Clearing the flag lets TryToDrive start the next trip.
        isDriving = false;
        leftBox.SetActive(false);
        boxcarriedByForklift.SetActive(true);
    }
}
