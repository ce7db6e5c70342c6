/*
 * Loads the flag sprite sheets one frame after start and finds a flag sprite by name; lookups made
 * before that frame find no sheets and return null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Flags : Singleton<Flags>
{
	List<Sprite[]> spritesList = new List<Sprite[]>();
	int flagSheetCount = 3;
	// Start is called before the first frame update
	void Start()
	{
		StartCoroutine(LoadSpritesInNextFrame());
	}

	IEnumerator LoadSpritesInNextFrame()
	{
		yield return 0;
		for (int i = 1; i <= flagSheetCount; i++)
		{
			var sprites = Resources.LoadAll<Sprite>("Sprites/Flags " + i);
			spritesList.Add(sprites);
		}
	}
	public Sprite GetCountryFlag(string code)
	{
		foreach (var sprites in spritesList)
		{
			// Sheets are searched in load order, so the first sheet holding a sprite with that
			// name wins.
			if (sprites.Any(x=>x.name == code))
			{
				return sprites.First(x => x.name == code);
			}
		}
		return null;
	}

}
