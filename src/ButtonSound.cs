/*
 * Plays a click sound for a button. Clicks on an interactable button play the exit sound when the
 * object is named exactly "Close button", and the shopping sound otherwise. Pointer clicks while
 * the button is not interactable play the disabled-button sound, except within 0.1 seconds after a
 * real click.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
[RequireComponent(typeof(Button))]
public class ButtonSound :MonoBehaviour
{
	private Button _button;

	private EventTrigger trigger;

	private bool _hasClicked = false;

	private void Start()
	{
		// Sets _button before OnClick can read it.
		AddButtonOnClickListener();
		trigger = GetComponent<EventTrigger>();
		// PointerClick.
		EventTrigger.Entry entry = new EventTrigger.Entry
		{
			eventID = EventTriggerType.PointerClick,
			callback = new EventTrigger.TriggerEvent()
		};
		entry.callback.AddListener((data) => { OnClick(data); });
		trigger.triggers.Add(entry);
	}

	private void OnClick(BaseEventData data)
	{
		// The flag skips the disabled sound for 0.1 seconds after OnButtonClicked runs.
		if (!_button.interactable && !_hasClicked)
		{
			Singleton<Sounds>.Instance.PlaySound(SoundName.DisabledButtonPressed);
		}
	}

	public void AddButtonOnClickListener()
	{
		_button = GetComponent<Button>();
		_button.onClick.AddListener(OnButtonClicked);
	}

	IEnumerator EnableOnClick(float time)
	{
		_hasClicked = true;
		yield return new WaitForSeconds(time);
		_hasClicked = false;
	}
	private void OnButtonClicked()
	{
		_hasClicked = true;
		Singleton<Sounds>.Instance.PlaySound((this.gameObject.name != "Close button") ? SoundName.Shopping : SoundName.Exit);
		StartCoroutine(EnableOnClick(0.1f));
	}

	//for sound of close button don't remove its name.
}
