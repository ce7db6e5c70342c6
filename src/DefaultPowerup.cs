/*
 * Runs a powerup's show/hide cycle. Prepare activates the object and waits a random delay, then
 * Show spawns the animation from Resources at a random bubble and starts a hide timer. The powerup
 * hides either when the display time ends, which raises "powerupHidden", or on the first click
 * while visible, which then activates the bonus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DefaultPowerup : Powerup
{
    private bool _isShowing;
    private bool _clicked;

    protected override float RandomizeTimeout()
    {
        // In testing mode the controller supplies the delay; otherwise it is a float between
        // frequencyMin and frequencyMax.
        return PowerupsController.isTestingMode? PowerupsController.GetRandomTestingTimeout() : Random.Range(frequencyMin, frequencyMax);
    }

    protected override IEnumerator WaitToHide()
    {
        yield return new WaitForSeconds(displayDuration);
        Hide();
		// Only this timeout path raises "powerupHidden"; a click hides through OnAboutToHide
		// without it.
		PrepareNext();
    }

    protected  override void PrepareNext()
    {
        EventManager.TriggerEvent("powerupHidden", powerupName);
    }

    //here holded time before show powerup
    protected override IEnumerator WaitToShow()
    {
        float time = RandomizeTimeout();
        yield return new WaitForSeconds(time);
        Show();
    }

    protected override void Show()
    {
        LoadAnimation();
        SetRandomPosition();
        _isShowing = true;
        waitToHideCoroutine = WaitToHide();
        StartCoroutine(waitToHideCoroutine);
        if(this is PlanePowerup)
            Singleton<Sounds>.Instance.PlaySound(SoundName.PlanePowerUp);
        else if(this is GnomePowerup)
            Singleton<Sounds>.Instance.PlaySound(SoundName.GnomePowerup);
    }

	protected override void Hide()
    {
        _isShowing = false;
        // Stops the pending timer so a click-triggered hide is not followed by a second Hide.
        StopCoroutine(waitToHideCoroutine);
        UnloadAnimation();
        transform.position = PowerupsController.initialPosition;
        gameObject.SetActive(false);
        // OnHidden runs before _clicked is reset, so an override can tell a click from a timeout.
        OnHidden();
        _clicked = false;
    }

    protected override void LoadAnimation()
    {
        // Destroys any previous instance first so repeated shows do not stack animations.
        UnloadAnimation();
        powerupPrefabObj = (GameObject)Instantiate(Resources.Load("Animations/" + powerupName),transform);
    }

    protected override void UnloadAnimation()
    {
        Destroy(powerupPrefabObj);
    }

    public void OnPowerupClick()
    {
        // Ignores clicks while hidden and repeat clicks within one showing.
        if (!_isShowing || _clicked)
            return;
        _clicked = true;
        OnAboutToHide();
        OnActivateBonus();
    }

    public override void Prepare()
    {
        waitToShowCoroutine = WaitToShow();
        gameObject.SetActive(true);
        StartCoroutine(waitToShowCoroutine);
    }

    protected override void SetRandomPosition()
    {
        int index = Random.Range(0, bubbleTransforms.Count);
        Transform newPosition = bubbleTransforms[index];
        // While the tutorial assistant is visible, a RoePowerup rerolls index 0 by recursion until
        // another bubble is drawn.
        if (Singleton<Tutorial>.Instance.assistantIsVisible && this is RoePowerup && index == 0)
        {
           SetRandomPosition();
        }
        else
        {
            transform.position = newPosition.position; 
        }
    }

    protected override void OnAboutToHide()
    {
        Hide();
    }

    protected override void OnHidden()
    {
        return;
    }

    protected override void OnActivateBonus()
    {
        return;
    }
    
    public bool WasActivatedByPlayer()
    {
        return _clicked;
    }

}
