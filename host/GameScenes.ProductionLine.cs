using UnityEngine;

// The production line as the Game scene holds it: the five stands with their editor values, the raw materials
// in the storehouse, the storehouse's and the parking's appearances, the parking's roads, the stand panel.
public static partial class GameScenes
{
	static readonly string[] standNames = { "rama", "zawieszenie", "silnik", "tapicerka", "karoseria" };

	static partial void ProductionLine()
	{
		Transform line = new GameObject("Production line").transform;
		for (int i = 0; i < standNames.Length; i++)
		{
			GameObject go = new GameObject("Stand " + (i + 1)) { IsPlaceholder = true };
			go.transform.SetParent(line);
			Stand stand = go.AddComponent<Stand>();
			stand.number = i + 1;
			stand.standName = standNames[i];
			stand.description = "Opis stanowiska - " + standNames[i];
			stand.buildingTimeInSeconds = new[] { 5f, 30f, 60f, 120f, 300f }[i];
			stand.buildingPrice = new[] { 100, 500, 2000, 6000, 15000 }[i];
			stand.durabilityMinAddedAfterUpgrade = 5;
			stand.clicksToRepair = 10;
			stand.accuracyAddedAfterUpgrade = 4;
			// the appearance links back to its own stand, not to a new one
			GameObject look = new GameObject("appearance") { IsPlaceholder = true };
			look.transform.SetParent(go.transform);
			StandAppearance appearance = look.AddComponent<StandAppearance>();
			appearance.stand = stand;
			stand.appearance = appearance;
			appearance.lampPositions = new System.Collections.Generic.List<GameObject>();
			for (int l = 0; l < 5; l++)
			{
				appearance.lampPositions.Add(new GameObject("Lamp position " + l));
				appearance.lampPositions[l].transform.SetParent(look.transform);
			}
			Fill(appearance, 1);
			Fill(stand, 0);
			Unlinked(stand);
			Unlinked(appearance);
			appearance.progressbar.gameObject.SetActive(false);
			appearance.repairButton.SetActive(false);
		}

		// the raw materials of the stands, in the storehouse
		Transform storehouse = Storehouse.Instance.transform;
		for (int i = 0; i < standNames.Length; i++)
		{
			RawMaterial material = Under<RawMaterial>(storehouse, "Raw material " + (i + 1));
			material.number = i + 1;
			material.price = new[] { 10, 20, 40, 60, 80 }[i];
		}
		foreach (Component c in new Component[] { Storehouse.Instance, Storehouse.Instance.appearance, Parking.Instance, Parking.Instance.appearance,
			CarSeller.Instance, Subassemblies.Instance, Production.Instance, ProductionController.Instance })
			Unlinked(c);

		// bars and labels the scene keeps hidden until the code shows them
		Storehouse.Instance.appearance.storehouseProgressbar.gameObject.SetActive(false);
		Parking.Instance.appearance.parkingProgressbar.gameObject.SetActive(false);
		Parking.Instance.appearance.parkingIsFull.SetActive(false);

		// the appearances show their own storehouse and parking
		Unlink(Storehouse.Instance.appearance.storehouse.gameObject);
		Storehouse.Instance.appearance.storehouse = Storehouse.Instance;
		Unlink(Parking.Instance.appearance.parking.gameObject);
		Parking.Instance.appearance.parking = Parking.Instance;

		// the project's script execution order: the raw materials right after the storehouse, before the cars are priced
		foreach (System.Type t in new[] { typeof(SaveGame), typeof(PanelManager), typeof(Player), typeof(Tutorial), typeof(Achievements),
			typeof(CompanyUpgrades), typeof(Bonuses), typeof(Storehouse) })
			Engine.ExecutionOrder[t] = -2;
		Engine.ExecutionOrder[typeof(RawMaterial)] = -1;

		// the car body that moves along the line: storehouse, stand 1, a turn, stands 2-4, a turn, stand 5, quality control, away
		GameObject body = new GameObject("Subassembly") { IsPlaceholder = true };
		body.transform.SetParent(Subassemblies.Instance.transform);
		Subassembly subassembly = body.AddComponent<Subassembly>();
		Fill(subassembly, 1);
		Unlinked(subassembly);
		for (int i = 0; i < 10; i++)
		{
			Transform waypoint = new GameObject("Waypoint " + i).transform;
			waypoint.SetParent(line);
			waypoint.position = new Vector3(i, 0f, 0f);
			subassembly.waypoints.Add(waypoint);
			subassembly.spritesFullCarUpgrade.Add(Resources.Load<Sprite>("Sprites/Car body " + i));
			subassembly.flipXFullCarUpgrade.Add(false);
			subassembly.spritesWhenStandWasSkipped.Add(Resources.Load<Sprite>("Sprites/Car body skipped " + i));
		}
		subassembly.speed = 5f;
		Subassemblies.Instance.subassemblyPrefab = body;

		Add<BuildOrUpgradeStandPanel>("Build or upgrade stand panel");
	}

	// a field hidden in the inspector links nothing in the scene: the code sets it when it runs
	static void Unlinked(Component component)
	{
		for (System.Type t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
				if (f.IsDefined(typeof(HideInInspector), false) && typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(component) is Object linked && linked)
				{
					Unlink(linked is Component c ? c.gameObject : (GameObject)linked);
					f.SetValue(component, null);
				}
	}

	// a blank stand-in for a link the scene makes to an object that is already there
	static void Unlink(GameObject placeholder)
	{
		placeholder.SetActive(false);
		Object.Destroy(placeholder);
	}
}
