using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// The game's scenes as the Unity editor holds them: the objects each scene creates, with the values
// that only the editor would have set. Singletons reached through Singleton<T>.Instance create themselves.
public static class GameScenes
{
	public const string First = "Loading";

	public static void Register()
	{
		SceneManager.RegisterScene(First, delegate
		{
			Add<SaveGame>();
			Add<GameLoadingController>();
		});
		SceneManager.RegisterScene("Register", delegate
		{
			Add<SaveGame>();
			Add<Player>();
			Add<LoginManager>();
		});
		SceneManager.RegisterScene("Game", BuildGame);
	}

	static void BuildGame()
	{
		Add<SaveGame>();
		Add<Player>();
	}

	// Creates a scene object holding T, fills what the editor would have linked, then wakes it.
	public static T Add<T>(string name = null, Action<T> values = null) where T : Component
	{
		GameObject go = new GameObject(name ?? typeof(T).Name) { IsPlaceholder = true };
		go.SetActive(false);
		T component = go.AddComponent<T>();
		Fill(component, 0);
		if (values != null) values(component);
		go.SetActive(true);
		return component;
	}

	// Unity's serializer leaves no serialized array, list, string or serializable class null;
	// object references are what the scene links: here a blank child named after the field.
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
				else if (depth < 3 && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)))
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
				else if (ft.IsClass && ft.IsSerializable && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					value = Activator.CreateInstance(ft);
				if (value != null) f.SetValue(component, value);
			}
	}
}
