/*
 * Walks the object back and forth along the waypoints in path using iTween, with each finished
 * move calling Walk again through the oncomplete callback. At the end of the path the array is
 * reversed and the return leg begins. The animator is loaded from Resources on the first Walk,
 * which is what IsVisible reports. Early in an outbound leg, a coroutine may pause the tween to
 * wave or idle, and a second coroutine then resumes the walk.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(SpriteRenderer))]
public class Sheikh : Singleton<Sheikh>
{
    private string walkPrefix = "walk";
    private Animator animator;
    private float speed = 0.45f;
    private float waveChance = 0.7f;
    private float pauseChance = 0.9f;
    private float minPauseDelay = 2f;
    private float maxPauseDelay = 5.5f;
    private float waveDuration = 2.8f;
    private float idleDuration = 2.8f;
    private float idleExtraDuration = 4.2f;
    public Transform[] path;
    private int waypointIndex;
    private string verticalDirection;
    private string horizontalDirection;
    private bool isReturning;

    public void Walk()
    {
        if (this.animator == null)
        {
            var instance = GameObject.Instantiate(Resources.Load("Animations/Sheikh animation"), this.transform) as GameObject;
            this.animator = instance.GetComponent<Animator>();
        }
        // Turns off the walk bool from the previous move; on the first call both direction strings
        // are still unset.
        this.animator.SetBool(this.walkPrefix + " " + this.verticalDirection + " " + this.horizontalDirection, false);
        if (this.waypointIndex < this.path.Length)
        {
            iTween.MoveTo(this.gameObject, iTween.Hash("position", this.path[this.waypointIndex], "speed", this.speed, "oncomplete", "Walk", "easetype", iTween.EaseType.linear));
            // For example, going from (0,0) to (1,2) gives "back" and "right", which sets the bool
            // "walk back right".
            this.verticalDirection = this.gameObject.transform.position.y < this.path[this.waypointIndex].position.y ? "back" : "front";
            this.horizontalDirection = this.gameObject.transform.position.x > this.path[this.waypointIndex].position.x ? "left" : "right";
            this.animator.SetBool(this.walkPrefix + " " + this.verticalDirection + " " + this.horizontalDirection, true);
            this.waypointIndex = this.waypointIndex + 1;
            // An index of 1 means the first move of an outbound leg has just started, so a pause
            // can happen at most once per round trip.
            if (this.waypointIndex == 1 && this.isReturning == false && Random.Range(0f, 1f) < this.pauseChance)
            {
                StartCoroutine(this.WaveOrStop(Random.Range(this.minPauseDelay, this.maxPauseDelay), Random.Range(0f, 1f) < this.waveChance));
            }
        }
        else
        {
            // After the reverse, index 0 is the waypoint the object is standing on, so the first
            // move of the new leg ends at once.
            this.path = this.path.Reverse().ToArray();
            this.waypointIndex = 0;
            this.isReturning = this.isReturning == false;
            this.Walk();
        }
    }

    IEnumerator WaveOrStop(float delay, bool wave)
    {
        yield return new WaitForSeconds(delay);
        string walkAnimation = this.walkPrefix + " " + this.verticalDirection + " " + this.horizontalDirection;
        this.animator.SetBool(walkAnimation, false);
        iTween.Pause(this.gameObject);
        string pauseAnimation = wave ? "hey" : "idle";
        this.animator.SetBool(pauseAnimation, true);
        // A wave lasts 2.8 s, while an idle lasts 2.8 s plus a random 0–4.2 s.
        this.StartCoroutine(this.ResumeWalking(wave ? this.waveDuration : this.idleDuration + UnityEngine.Random.Range(0f, this.idleExtraDuration), pauseAnimation, walkAnimation));
    }

    IEnumerator ResumeWalking(float delay, string pauseAnimation, string walkAnimation)
    {
        yield return new WaitForSeconds(delay);
        this.animator.SetBool(pauseAnimation, false);
        this.animator.SetBool(walkAnimation, true);
        iTween.Resume(this.gameObject);
    }

    public bool IsVisible()
    {
        return this.animator != null;
    }
}
