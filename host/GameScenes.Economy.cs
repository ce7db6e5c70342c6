using UnityEngine;

// Bonuses, the crystal store, the merchant, prestige, bankruptcy, refunds: their scene objects and the editor's values.
public static partial class GameScenes
{
	static partial void Economy()
	{
		// the scene's prestige and refund objects (plain MonoBehaviours, not singletons)
		Add<Prestige>("Prestige");
		Add<RefundFromApi>("Refund from API");

		// the sheikh's walk: from behind the factory's gate to the office and back
		Transform path = new GameObject("Sheikh path").transform;
		Vector3[] points = { new Vector3(9f, -4f, 0f), new Vector3(7f, -3f, 0f), new Vector3(5.5f, -2.5f, 0f) };
		Sheikh.Instance.transform.position = points[0];
		Sheikh.Instance.path = new Transform[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			Sheikh.Instance.path[i] = new GameObject("Waypoint " + i).transform;
			Sheikh.Instance.path[i].SetParent(path);
			Sheikh.Instance.path[i].position = points[i];
		}

		// prefabs' contents: the store's six offers, the merchant's figure (a button),
		// the gnome's crystal that rises and fades
		Resources.Load<GameObject>("Panels/Buying crystals/Panel container").transform.Find("Offers container").GetChild(5);
		Resources.Load<GameObject>("Animations/Mechant animation").transform.GetChild(0);
		GameObject crystal = Resources.Load<GameObject>("Animations/Gnome").transform.GetChild(0).gameObject;
		if (crystal.GetComponents<GnomeCurrencyAnimation>().Length == 0)
			crystal.AddComponent<GnomeCurrencyAnimation>();
	}
}
