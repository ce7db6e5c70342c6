using UnityEngine;

// The production line as the Game scene holds it: the five stands with their editor values, the raw materials
// in the storehouse, the storehouse's and the parking's appearances, the parking's roads, the stand panel.
public static partial class GameScenes
{
	static readonly string[] standNames = { "rama", "zawieszenie", "silnik", "tapicerka", "karoseria" };

	static partial void ProductionLine()
	{
		Transform line = new GameObject("Production line").transform;
		// the prefabs the line instantiates are not in the scene themselves
		Transform prefabs = new GameObject("Prefabs").transform;
		prefabs.gameObject.SetActive(false);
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

		// bars and labels the scene keeps hidden until the code shows them
		Storehouse.Instance.appearance.storehouseProgressbar.gameObject.SetActive(false);
		Parking.Instance.appearance.parkingProgressbar.gameObject.SetActive(false);
		Parking.Instance.appearance.parkingIsFull.SetActive(false);

		// the appearances show their own storehouse and parking
		Unlink(Storehouse.Instance.appearance.storehouse.gameObject);
		Storehouse.Instance.appearance.storehouse = Storehouse.Instance;
		Unlink(Parking.Instance.appearance.parking.gameObject);
		Parking.Instance.appearance.parking = Parking.Instance;

		// the project's script execution order: the raw materials right after the storehouse (after the save is loaded),
		// before the cars are priced; the saved car bodies come back once the cars are there
		foreach (System.Type t in new[] { typeof(SaveGame), typeof(Storehouse), typeof(RawMaterial) })
			Engine.ExecutionOrder[t] = -1;
		Engine.ExecutionOrder[typeof(Subassemblies)] = 1;

		// the car body that moves along the line: storehouse, stand 1, a turn, stands 2-4, a turn, stand 5, quality control, away
		GameObject body = new GameObject("Subassembly") { IsPlaceholder = true };
		body.transform.SetParent(prefabs);
		Subassembly subassembly = body.AddComponent<Subassembly>();
		Fill(subassembly, 1);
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

		// the whole line's quality control shows up once all five stands stand
		ProductionController.Instance.qualityControl.SetActive(false);

		// the parking's roads (RoutesTracer's names), one unit apart, its 34 outside spots and the underground one
		ParkingDriver driver = ParkingDriver.Instance;
		driver.waypoints.Clear();
		driver.parkingSpots.Clear();
		var roads = new System.Collections.Generic.List<string> { "init", "pass", "entrance" };
		for (int i = 0; i <= 23; i++)
			roads.Add("waypoint" + i.ToString("00"));
		roads.AddRange(new[] { "exit", "halfway_exit", "underground_turn_1", "underground_turn_2", "underground_turn_2_0", "underground_turn_2_1",
			"underground_turn_2_2", "underground_turn_3", "underground_turn_4", "underground_turn_5", "underground_turn_5_1", "underground_turn_6", "underground_turn_7" });
		for (int i = 0; i < roads.Count; i++)
			driver.waypoints.Add(Road(driver.transform, roads[i], new Vector3(i, 10f, 0f)));
		for (int i = 1; i <= Parking.Instance.maxNumberOfExternalParkingSpots; i++)
		{
			Waypoint spot = Road(driver.transform, "parkingSpot" + i.ToString("00"), new Vector3(i, 11f, 0f));
			spot.isParkingSpot = true;
			driver.parkingSpots.Add(spot);
		}
		Unlink(driver.undergroundParkingSpot.gameObject);
		driver.undergroundParkingSpot = Road(driver.transform, "underground", new Vector3(0f, 12f, 0f));
		driver.undergroundParkingSpot.isParkingSpot = driver.undergroundParkingSpot.isUndergroundParkingSpot = true;
		Unlink(driver.awayWaypoint.gameObject);
		driver.awayWaypoint = Road(driver.transform, "away", new Vector3(-1f, 10f, 0f));

		// the parked car's prefab
		GameObject car = new GameObject("Parking car") { IsPlaceholder = true };
		car.transform.SetParent(prefabs);
		ParkingCar parkingCar = car.AddComponent<ParkingCar>();
		Fill(parkingCar, 1);
		Parking.Instance.carPrefab = car;

		// the forklift waits left of the storehouse with a box on it; the drop points by the storehouse's level (and the
		// marker of the current one) and the dropped box, hidden till it comes, stand in the storehouse's yard
		Forklift forklift = Forklift.Instance;
		Transform yard = new GameObject("Storehouse yard").transform;
		forklift.transform.position = new Vector3(-6f, -4f, 0f);
		GameObject[] ends = { forklift.routeEnd, forklift.routeEndStorehouseLevelLowerThan20, forklift.routeEndStorehouseLevelLowerThan40, forklift.routeEndStorehouseGreaterEqual40 };
		for (int i = 0; i < ends.Length; i++)
		{
			ends[i].transform.SetParent(yard);
			ends[i].transform.position = new Vector3(new[] { -3f, -3f, -2.5f, -2f }[i], -4f, 0f);
		}
		forklift.leftBox.transform.SetParent(yard);
		forklift.leftBox.transform.position = new Vector3(-3f, -3.9f, 0f);
		forklift.leftBox.SetActive(false);

		Add<BuildOrUpgradeStandPanel>("Build or upgrade stand panel");
		Add<UpgradeParkingOrStorehouse>("Upgrade parking or storehouse panel");
	}

	static Waypoint Road(Transform parent, string id, Vector3 position)
	{
		Waypoint waypoint = Under<Waypoint>(parent, id);
		waypoint.id = id;
		waypoint.transform.position = position;
		return waypoint;
	}

	// a blank stand-in for a link the scene makes to an object that is already there
	static void Unlink(GameObject placeholder)
	{
		placeholder.SetActive(false);
		Object.Destroy(placeholder);
	}
}
