using UnityEngine;
using UnityEngine.UI;

// Company options: what the editor holds in the options' panel prefabs: each dropdown of players or ranks opens on a prompt
// entry, so that choosing any member is a change; the buttons waiting for that choice start greyed out; the question
// about a new president starts hidden.
public static partial class GameScenes
{
	static partial void CompanyOptions()
	{
		Prompt("Company/Kick a player", "Player", "Kick");
		Prompt("Company/Voting", "Player", "Vote");
		Prompt("Company/Player's rank", "Select player and rank/Player", "Select player and rank/Save");
		Prompt("Company/Player's rank", "Select player and rank/Rank", null);
		Resources.Load<GameObject>("Panels/Company/Player's rank").transform.Find("Select new president question").gameObject.SetActive(false);
	}

	static void Prompt(string prefab, string dropdown, string button)
	{
		Transform panel = Resources.Load<GameObject>("Panels/" + prefab).transform;
		Dropdown list = panel.Find(dropdown).GetComponent<Dropdown>();
		if (list.options.Count == 0) list.options.Add(new Dropdown.OptionData("-"));
		if (button != null) panel.Find(button).GetComponent<Button>().interactable = false;
	}
}
