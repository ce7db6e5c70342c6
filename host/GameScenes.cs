using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// The game's scenes as the Unity editor holds them: the objects each scene creates, with the values
// that only the editor would have set. Singletons reached through Singleton<T>.Instance create themselves.
public static partial class GameScenes
{
	public const string First = "Loading";

	public static void Register()
	{
		SceneManager.RegisterScene(First, delegate
		{
			Add<SaveGame>();
			Add<PanelManager>();
			Add<GameLoadingController>();
		});
		SceneManager.RegisterScene("Register", delegate
		{
			Add<SaveGame>();
			Add<Player>();
			Add<LoginManager>(null, delegate(LoginManager login)
			{
				login.loadingText.SetActive(false);
				login.waitingForServerResponse.SetActive(false);
				login.loadingFromCloud.SetActive(false);
			});
		});
		SceneManager.RegisterScene("Game", BuildGame);
	}

	static void BuildGame()
	{
		// the scene's managers, in the editor's script execution order: the save, the panels, the player,
		// then those that take their data from the player, then the rest
		Type[] first = { typeof(SaveGame), typeof(PanelManager), typeof(Player), typeof(Tutorial), typeof(Achievements),
			typeof(CompanyUpgrades), typeof(Bonuses), typeof(Storehouse), typeof(Parking), typeof(CarSeller), typeof(Subassemblies),
			typeof(Production), typeof(ProductionController), typeof(Era), typeof(DailyLogin), typeof(Tasks), typeof(Merchant) };
		foreach (Type t in first)
			Add(t);
		foreach (Type t in typeof(Player).Assembly.GetTypes())
			if (!t.IsAbstract && t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Singleton<>)
				&& t != typeof(LoginManager) && Array.IndexOf(first, t) < 0)
				Add(t);
		Add<DetectionOfCheating>();

		// the powerups flying over the factory, and the places they show up at
		Transform powerups = PowerupsController.Instance.transform;
		Under<PlanePowerup>(powerups.Find("_planePowerupsContainer"), "Plane");
		Under<GnomePowerup>(powerups.Find("_gnomePowerupsContainer"), "Gnome");
		Under<KitePowerup>(powerups.Find("_kitePowerupsContainer"), "Kite");
		Under<RoePowerup>(powerups.Find("_roePowerupsContainer"), "Roe");
		foreach (string container in new[] { "_gnomePositionsContainer", "_kitePositionsContainer", "_roePositionsContainer" })
			for (int i = 0; i < 3; i++)
				new GameObject("Position " + i).transform.SetParent(powerups.Find(container));

		ProductionLine();
		Workers();
		OfflineIncomeAndPowerups();
		Economy();
		Progression();
		Companies();
		CompanyOptions();
		Menus();
	}

	// each part of the factory adds its scene objects and editor values in its own file
	static partial void ProductionLine();
	static partial void Workers();
	static partial void OfflineIncomeAndPowerups();
	static partial void Economy();
	static partial void Progression();
	static partial void Companies();
	static partial void CompanyOptions();
	static partial void Menus();

	// A scene object holding T under a parent, filled as Add fills it.
	public static T Under<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name) { IsPlaceholder = true };
		go.transform.SetParent(parent);
		T component = go.AddComponent<T>();
		Fill(component, 0);
		return component;
	}

	// Creates a scene object holding T, fills what the editor would have linked, then wakes it.
	public static T Add<T>(string name = null, Action<T> values = null) where T : Component
	{
		T component = (T)Add(typeof(T), name);
		if (values != null) values(component);
		return component;
	}

	static Component Add(Type type, string name = null)
	{
		GameObject go = new GameObject(name ?? type.Name) { IsPlaceholder = true };
		Component component = go.AddComponent(type);
		Fill(component, 0);
		return component;
	}

	// Unity's serializer leaves no serialized array, list, string or serializable class null;
	// object references are what the scene links (the inspector shows them): here a blank child named after the field.
	static void Fill(Component component, int depth)
	{
		for (Type t = component.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.IsNotSerialized || f.GetValue(component) != null)
					continue;
				Type ft = f.FieldType;
				object value = null;
				if (ft == typeof(string)) value = string.Empty;
				else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
				else if (depth < 3 && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) && !f.IsDefined(typeof(HideInInspector)))
				{
					GameObject child = new GameObject(f.Name) { IsPlaceholder = true };
					child.transform.SetParent(component.transform);
					if (ft == typeof(GameObject)) value = child;
					else if (typeof(Transform).IsAssignableFrom(ft)) value = child.transform;
					else
					{
						Component added = child.AddComponent(ft);
						Fill(added, depth + 1);
						value = added;
					}
				}
				else if (ft == typeof(Sprite)) value = Resources.Load<Sprite>(f.Name);
				else if (ft.IsClass && ft.IsSerializable && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					value = Activator.CreateInstance(ft);
				if (value != null) f.SetValue(component, value);
			}
	}
}
