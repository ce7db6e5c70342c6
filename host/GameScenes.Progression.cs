using UnityEngine;

// Daily login, tasks, achievements, the mailbox, the tutorial: their scene objects and the editor's values.
public static partial class GameScenes
{
	static partial void Progression()
	{
		// the top bar's shift icon starts hidden: the first shift of the day only shows it, a later change
		// animates it and brings the shift tutorial (TopBar.UpdateShift)
		TopBar.Instance.shift.enabled = false;

		// the "achievement unlocked" prefab carries its script (slide, falling cups, closes itself)
		GameObject unlocked = Resources.Load<GameObject>("Panels/Achievements/Achievement unlocked animation");
		if (unlocked.GetComponents<AchievementUnlockedAnimation>().Length == 0)
			unlocked.AddComponent<AchievementUnlockedAnimation>();
	}
}
