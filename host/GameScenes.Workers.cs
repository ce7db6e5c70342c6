using UnityEngine;
using UnityEngine.UI;

// The workers as the Game scene holds them: the stands' worker animations, the maintenance person's office and paths,
// and the human resources panels' rows that their prefabs hold (Resources answers blank prefabs).
public static partial class GameScenes
{
	static partial void Workers()
	{
		// no stand has a worker till the shift's worker comes; each stand's worker plays the animation of his stand,
		// at the car body stand a car body shows up
		string[] animations = { "frame", "suspension", "engine", "upholstery", "body" };
		foreach (Stand stand in Object.FindObjectsOfType<Stand>())
		{
			stand.worker = null;
			if (stand.appearance != null && stand.number >= 1 && stand.number <= animations.Length)
				stand.appearance.workerAnimation.animationName = animations[stand.number - 1];
		}

		// the maintenance person walks in his office and along paths stored from the office to a stand and from a
		// higher stand to a lower one; stand N stands at x = 3N on the line, the office below the line
		MaintenancePerson maintenancePerson = MaintenancePerson.Instance;
		Transform paths = new GameObject("Maintenance person paths").transform;
		maintenancePerson.officePath.Clear();
		maintenancePerson.pathContainers.Clear();
		for (int i = 0; i < 3; i++)
			maintenancePerson.officePath.Add(Point(paths, "Office point " + i, new Vector3(i, -4f, 0f)));
		for (int n = 1; n <= 5; n++)
		{
			GameObject path = new GameObject("Office - Stand " + n);
			path.transform.SetParent(paths);
			Point(path.transform, "0", new Vector3(0f, -4f, 0f));
			Point(path.transform, "1", new Vector3(3f * n, -1f, 0f));
			maintenancePerson.pathContainers.Add(path);
			for (int lower = 1; lower < n; lower++)
			{
				path = new GameObject("Stand " + n + " - Stand " + lower);
				path.transform.SetParent(paths);
				Point(path.transform, "0", new Vector3(3f * n, -1f, 0f));
				Point(path.transform, "1", new Vector3(3f * lower, -1f, 0f));
				maintenancePerson.pathContainers.Add(path);
			}
		}

		// the human resources panel: a row per stand and one for the maintenance person, a button per shift
		Transform allWorkers = Resources.Load<GameObject>("Panels/Human resources/All workers").transform;
		if (allWorkers.Find("Mask/Content").childCount == 0)
		{
			for (int i = 0; i <= ProductionController.Instance.numberOfStands; i++)
				allWorkers.Find("Mask/Content/" + (i < ProductionController.Instance.numberOfStands ? "Stand " + (i + 1) : "Maintenance person") + "/Worker employed").gameObject.SetActive(false);
			for (int shift = 0; shift <= ProductionController.Instance.numberOfShifts; shift++)
				allWorkers.Find("Shift/" + shift).GetComponent<Button>();
		}

		// the recruitment department shows its candidates, one row each
		Transform recruitment = Resources.Load<GameObject>("Panels/Human resources/Recruitment Department").transform;
		for (int i = 0; i < RecruitmentDepartmentPanel.Instance.workers; i++)
			recruitment.Find("Workers/Candidate " + i);

		// the explanation of perks: a row per perk as its prefab writes it, in the game's words
		Transform perks = Resources.Load<GameObject>("Panels/Human resources/Explanation of perks panel").transform;
		string[] explanations = {
			"Szybki: szybkość większa o 3\nSzybkość do 15",
			"Szybszy na zmianie: pracuje szybciej na jednej zmianie",
			"Wytrzymały: wytrzymałość większa o 3\nWytrzymałość do 15",
			"Dokładny: dokładność większa o 3\nDokładność do 15",
			"Lojalny: wypłata nie rośnie po szkoleniu",
			"Wybitny: każda cecha do 20",
			"Emeryt: pracuje za połowę wypłaty" };
		if (perks.Find("Mask/Content").childCount == 0)
			for (int i = 0; i < explanations.Length; i++)
				perks.Find("Mask/Content/Perk " + i + "/Information").GetComponent<TMPro.TextMeshProUGUI>().text = explanations[i];
	}

	static GameObject Point(Transform parent, string name, Vector3 position)
	{
		GameObject point = new GameObject(name);
		point.transform.SetParent(parent);
		point.transform.position = position;
		return point;
	}
}
