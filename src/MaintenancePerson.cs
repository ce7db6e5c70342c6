/*
 * Drives one maintenance worker who walks between an office and numbered stands, repairs stands
 * that need it, and otherwise paces a loop in the office. Move sets the destination and SelectPath
 * fills the waypoint list. Walk then tweens to one point per call, and the tween calls Walk again
 * when it finishes, until the list runs out. Arriving at a stand starts the RepairStand coroutine,
 * and RepairCompleted then looks for another stand or heads back. The flags _enabled, _walking and
 * repairing gate the public entry points, and Show must run before any walking because it creates
 * the animator the walk code uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class MaintenancePerson : Singleton<MaintenancePerson> {
    public float walkSpeed = 0.75f;
    public float repairFrequency = 2f;
    public List<GameObject> pathContainers;
    public List<GameObject> officePath;
    private Animator _animator;
    private bool _enabled;
    private bool _walking;
    private bool _walkingInOffice;
    private bool repairing;
    private int pathIndex;
    private string source;
    private string destination;
    private const string WalkTrigger = "walk";
    private const string WorkTrigger = "work";
    private const string OfficeName = "Office";
    private string verticalDirection;
    private string horizontalDirection;
    private List<Vector3> _pathPoints;

    private void Start() {
        source = OfficeName;
        // Keeps the sprite's transparency in step with speed-up mode, fully transparent while it
        // is on.
        EventManager.AddListener("speedUpOnChanged", UpdateVisiblityOfSprite);
    }

    /// <summary>
    /// Moves to the given stand unless walking or repairing.
    /// </summary>
    public void TryToMoveToStand(Stand stand) {
        // Requests arriving while hidden, walking or repairing are dropped, not queued; after a
        // repair, CheckWhetherOtherStandShouldBeRepaired asks ProductionController again.
        if (_enabled && !_walking && !repairing) {
            // Clears the office-loop flag so that when this path ends, Walk treats it as an
            // arrival instead of restarting the loop.
            _walkingInOffice = false;
            MoveToStand(stand.number);
        }
    }

    /// <summary>
    /// Directly moves to the stand it requires reparing after returning to the production line.
    /// </summary>
    public void TryToStartWorkOfMaintenancePerson() {
        Stand stand = ProductionController.Instance.GetStandWhichRequiresRepair();
        if (stand != null) {
            MoveToStand(stand.number);
        } else {
            WalkInOffice();
        }
    }

    private void CheckWhetherOtherStandShouldBeRepaired() {
        Stand stand = ProductionController.Instance.GetStandWhichRequiresRepair();
        if (stand == null) {
            // With nothing to repair, a worker already at the office keeps looping there, while
            // one at a stand first walks back to the office.
            if (source == OfficeName) {
                WalkInOffice();
            } else {
                Return();
            }
        } else {
            MoveToStand(stand.number);
        }
    }

    /// <summary>
    /// After arrival a stand that requires a repairing, we start a repair.
    /// </summary>
    private void StartRepair() {
        _animator.SetBool(WorkTrigger, true);
        var standNumber = GetStandNumber(destination);
        var stand = ProductionController.Instance.GetStand(standNumber);
        StartCoroutine(RepairStand(stand));
    }

    private IEnumerator RepairStand(Stand stand) {
        repairing = true;

        // Setting _enabled to false ends this loop at its next check, and RepairCompleted is then
        // skipped.
        while (_enabled && stand.StandWillSoonRequireMaintenance()) {
            if (OfflineIncomeManager.Instance.isSpeedUpOn()) {
                int repairClicks = stand.RepairClicksRequired();
                // In speed-up mode the clicks are applied in one batch after their combined wait.
                // With repairFrequency 2, timeScale 4 and 3 clicks, it waits 2 / 4 * 3 = 1.5 s and
                // then calls Repair three times.
                float waitTime = repairFrequency / OfflineIncomeManager.timeScale * repairClicks;
                yield return new WaitForSeconds(waitTime);

                while (repairClicks-- > 0) {
                    stand.Repair();
                }
            } else {
                yield return new WaitForSeconds(repairFrequency);
                stand.Repair();
            }
        }

        if (_enabled) {
            RepairCompleted();
        }
    }

    /// <summary>
    /// The method allow to assign a walker if the player has a skill and the maintenance hasn't got any walker.
    /// </summary>
    public void TryToReplaceWorker() {
        // A worker who is already shown is left as is, and only a hidden one is created and sent
        // to work.
        if (!HumanResources.Instance.MaintenancePersonIsHiredOnCurrentShift()) {
            NoWorker();
        } else if (!_enabled) {
            AssignWorker();
        }
    }

    public void AssignWorker() {
        Show();
        TryToStartWorkOfMaintenancePerson();
    }

    public void NoWorker() {
        if (_enabled) {
            Hide();
        }
        // Clearing _enabled also makes Walk return at its next tween callback.
        _enabled = false;
        _walking = false;
    }

    /// <summary>
    /// Directly moves to stand.
    /// </summary>
    public void MoveToStand(int number) {
        // Targets take the form "Stand N", which GetStandNumber and the container-name matching in
        // SelectPath rely on.
        Move("Stand " + number.ToString());
    }

    public void Return() {
        if (!_walking) {
            Move(OfficeName);
        }
    }

    private void Hide() {
        // Destroys only the animation child, and Show instantiates a fresh one.
        Destroy(_animator.gameObject);
    }

    private void Show() {
        if (!_enabled) {
            _enabled = true;
            repairing = false;
            source = OfficeName;

            GameObject person = (GameObject) Instantiate(Resources.Load("Animations/Maintenance person animation"), transform);
            // Moves this parent object to the last office waypoint, where the office loop starts
            // and ends.
            gameObject.transform.position = officePath.Last().transform.position;

            _animator = person.GetComponent<Animator>();

            UpdateVisiblityOfSprite();
        }
    }

    private void UpdateVisiblityOfSprite() {
        if (_animator != null) {
            _animator.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, OfflineIncomeManager.Instance.isSpeedUpOn() ? 0f : 1f);
        }
    }

    /// <summary>
    /// Only reached when both names are stands, because the condition in SelectPath excludes the
    /// office first.
    /// </summary>
    private bool GoesToStandWithHigherNumber() {
        int stand1 = GetStandNumber(source);
        int stand2 = GetStandNumber(destination);

        if (stand1 < stand2) {
            return true;
        }

        return false;
    }

    private void SelectPath() {
        ClearSelectedPath();

        foreach (var pathContainer in pathContainers) {
            // A container matches when its name contains both endpoint names, and its children in
            // hierarchy order become the waypoints. Only the first match is used, and with no
            // match the list stays empty, so Walk arrives at once.
            if (pathContainer.name.Contains(source) && pathContainer.name.Contains(destination)) {
                foreach (Transform t in pathContainer.transform) {
                    _pathPoints.Add(t.transform.position);
                }
                // Child order is read as running from the office outward and, between stands, from
                // higher to lower numbers. For example, going from "Stand 2" to "Stand 5" reverses
                // the list because 2 < 5.
                if ((destination == OfficeName) || (!source.Equals(OfficeName) && GoesToStandWithHigherNumber())) {
                    _pathPoints.Reverse();
                }
                break;
            }
        }
    }

    private void ClearSelectedPath() {
        if (_pathPoints == null) {
            _pathPoints = new List<Vector3>();
        } else {
            _pathPoints.Clear();
        }
        pathIndex = 0;
    }

    private int GetStandNumber(string name) {
        // Takes the second space-separated token, so "Stand 7" gives 7, and it throws for a name
        // such as "Office" that has no second token.
        return Convert.ToInt32(name.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]);
    }

    private void RepairCompleted() {
        repairing = false;
        CheckWhetherOtherStandShouldBeRepaired();
    }

    /// <summary>
    /// Directly walks to office.
    /// </summary>
    public void WalkInOffice() {
        ClearSelectedPath();
        foreach (var pathPoint in officePath) {
            _pathPoints.Add(pathPoint.transform.position);
        }
        // When the list is exhausted, this flag makes Walk restart at index 0, so the worker loops
        // until another Move.
        _walkingInOffice = true;
        Walk();
    }

    private void Move(string target) {
        destination = target;
        _walking = true;
        _animator.SetBool(WorkTrigger, false);

        SelectPath();

        Walk();
    }

    public void Walk() {
        if (!_enabled) {
            return;
        }
        _animator.SetBool("walk " + verticalDirection + " " + horizontalDirection, false);

        if (pathIndex < _pathPoints.Count) {
            // The "oncomplete" callback calls Walk on this object by name, so each call advances
            // one waypoint, and the speed scales with timeScale.
            iTween.MoveTo(gameObject, iTween.Hash("position", _pathPoints[pathIndex], "speed", walkSpeed * OfflineIncomeManager.timeScale, "easetype", iTween.EaseType.linear, "oncomplete", "Walk"));

            // Facing is chosen from the position before the move, "back" when the target is higher
            // and "left" when it lies to the left, giving animator bools such as "walk back left".
            verticalDirection = gameObject.transform.position.y < _pathPoints[pathIndex].y ? "back" : "front";
            horizontalDirection = gameObject.transform.position.x > _pathPoints[pathIndex].x ? "left" : "right";

            _animator.SetBool("walk " + verticalDirection + " " + horizontalDirection, true);

            pathIndex++;
        } else {
            _walking = false;

            if (_walkingInOffice) {
                pathIndex = 0;
                Walk();
            } else {
                // The arrival point becomes the source used by the next SelectPath.
                source = destination;
                if (destination != OfficeName) {
                    StartRepair();
                } else {
                    CheckWhetherOtherStandShouldBeRepaired();
                }
            }
        }
    }
}
