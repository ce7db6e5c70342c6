using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The menus as the Game scene holds them: the main camera on its rig, the HUD canvas with the side menus and the map,
// the buttons the tutorial locks and a lost connection hides, the back-key handler (LeavingGame), the flags' sprite
// sheets, and the prefab values the editor sets on the panels.
public static partial class GameScenes
{
	static partial void Menus()
	{
		// the factory camera: orthographic, 10 units in front of the scene, on a rig that wide screens shift
		Transform rig = new GameObject("Camera rig").transform;
		Camera camera = Under<Camera>(rig, "Main Camera");
		camera.orthographicSize = 5f;
		camera.transform.localPosition = new Vector3(0f, 0f, -10f);

		// the HUD canvas holds the menu and the panels' holders; the map is a panel in the scene
		Transform canvas = new GameObject("Canvas").transform;
		Menu menu = Menu.Instance;
		menu.transform.SetParent(canvas);
		Transform panels = new GameObject("Panels").transform;
		panels.SetParent(canvas);
		Under<RectTransform>(panels, "Map");

		// the side menus start slid out of the screen, their buttons not interactable until they slide in
		// (the company button only while the player may join a company)
		foreach (string name in new[] { "Production button", "Raw materials button", "Human resources button", "Company button", "Tasks button", "Daily login button" })
			menu.leftMenuButtons.Add(Under<Button>(menu.leftMenu.transform, name));
		foreach (string name in new[] { "Ranking button", "Fans battle button", "Achievements button", "Bonuses button", "Mailbox button", "Map button" })
			menu.rightMenuButtons.Add(Under<Button>(menu.rightMenu.transform, name));
		foreach (Button button in menu.leftMenuButtons.Concat(menu.rightMenuButtons))
			button.interactable = false;

		// the tutorial's first steps lock the left menu's arrows, so it stays shut while the hand points at stand 1 (the
		// menus' own buttons are locked by the menu as it slides); a lost connection hides the buttons of what needs the server
		Tutorial.Instance.disabledButtons.Add(menu.leftMenuHiddenButton.GetComponent<Button>());
		Tutorial.Instance.disabledButtons.Add(menu.leftMenuVisibleButton.GetComponent<Button>());
		foreach (string name in new[] { "Company button", "Ranking button", "Fans battle button" })
			NoInternetConnection.Instance.menuButtonsToHide.Add(menu.leftMenuButtons.Concat(menu.rightMenuButtons).First(b => b.name == name).gameObject);

		// the debug panel lies on the HUD canvas
		Testing.Instance.transform.SetParent(canvas);

		// the back key's question whether to leave the game; the scene buttons
		Add<LeavingGame>();
		Add<MenuController>();

		// the flags' sheets (the art is not in the project): a blank sprite named after each code the game asks for,
		// the countries the game's server lists and the languages' countries
		Resources.Sheets["Sprites/Flags 1"] = new[] { "US", "GB", "PL", "DE", "BR", "IN", "RU", "NL", "TR", "ES", "AR", "AU", "AT", "BE", "BG", "CA",
			"CL", "CN", "CO", "HR", "CZ", "DK", "EG", "EE" };
		Resources.Sheets["Sprites/Flags 2"] = new[] { "FI", "FR", "GR", "HU", "ID", "IE", "IL", "IT", "JP", "KR", "LV", "LT", "MX", "NO", "PH", "PT",
			"RO", "SK", "SI", "SE", "CH", "UA", "VN", "ZA" };
		Resources.Sheets["Sprites/Flags 3"] = new[] { "pl", "gb", "de", "es", "fr", "tr", "id" };

		// the country can't be sent before one is chosen
		Resources.Load<GameObject>("Panels/Choosing Country/Panel container").transform.Find("Choose Country").GetComponent<Button>().interactable = false;

		// the report can't be sent before a description is written
		Resources.Load<GameObject>("Panels/Settings/Report problem").transform.Find("Report problem").GetComponent<Button>().interactable = false;
	}
}
