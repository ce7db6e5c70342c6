/*
 * Spawns a worker sprite under this object and drives its Animator through bool parameters, one
 * named by animationName for work and one for learning. The work methods use the animator that
 * ShowWorker caches, so ShowWorker must run first. The learning coroutines wait until it exists.
 */
using System.Collections;
using UnityEngine;

public class WorkerAnimation : MonoBehaviour
{
    public bool flipX;
    public string animationName;

    private bool isBodyStation;
    private GameObject worker;
    private Animator animator;
    private GameObject carBody;

    void Start()
    {
        // A body station also spawns a car body while working.
        isBodyStation = animationName == "body";
    }


    public void StartWorkingAnimation()
    {
        animator.SetBool(animationName, true);
        
        if (isBodyStation && carBody == null)
        {
            // The null check stops repeated starts from spawning a second car body.
            carBody = (GameObject) Instantiate(Resources.Load("Animations/Car body"), transform);
        }
    }

    public void StopWorkingAnimation()
    {
        animator.SetBool(animationName, false);
        
        if (carBody)
        {
            Destroy(carBody);
        }
    }

    public IEnumerator StopLearningAnimation()
    {
        // Polls once per frame, so learning can be requested before ShowWorker runs.
        while (animator == null)
        {
            yield return null;
        }

        animator.SetBool(learnParameter, false);
    }


    public IEnumerator StartLearningAnimation()
    {
        while (animator == null)
        {
            yield return null;
        }

        // Clears the work bool and removes any car body before learning.
        StopWorkingAnimation();
        animator.SetBool(learnParameter, true);
    }


    private string learnParameter = "learn";
    
    public void ShowWorker()
    {
        // Keeps a single worker, so repeated calls do nothing.
        if (worker != null)
            return;
        worker = (GameObject) Instantiate(Resources.Load("Animations/Worker animation"), transform);
        worker.GetComponent<SpriteRenderer>().flipX = flipX;
        animator = worker.GetComponent<Animator>();

    }

    public void HideWorker()
    {
        Destroy(worker);
        worker = null;
        if (isBodyStation)
        {
            Destroy(carBody);
            carBody = null;
        }
    }
}
