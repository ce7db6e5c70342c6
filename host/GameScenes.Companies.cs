using UnityEngine;
using UnityEngine.UI;

// The companies' part of the Game scene: what the company panels' prefabs hold as the editor left them
public static partial class GameScenes
{
	static partial void Companies()
	{
		// the list of companies: the search error and the padlock are hidden until needed
		Transform list = Resources.Load<GameObject>("Panels/Company/List of companies").transform;
		list.Find("Error").gameObject.SetActive(false);
		list.Find("Scroll rect/Mask/Content/Company container/Name with padlock").gameObject.SetActive(false);

		// the company task: the "finished" mark is shown only on a solved day
		Resources.Load<GameObject>("Panels/Company/Company tasks").transform.Find("Points/Task finished background").gameObject.SetActive(false);

		// the minigame's board: six image buttons; the first one shows the sought image
		Transform images = Resources.Load<GameObject>("Panels/Company/Company minigame").transform.Find("Images container");
		for (int i = 0; i < 6; i++)
		{
			Transform holder = images.GetChild(i);
			holder.GetComponent<Image>();
			holder.GetComponent<Button>();
			holder.localPosition = new Vector3(100f * (i % 3), -100f * (i / 3), 0f);
		}
	}
}
