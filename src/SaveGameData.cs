/*
 * Holds saved game state as a map from string keys to arbitrary values.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveGameData {
	public Dictionary<string, object> dictionary = new Dictionary<string, object>();
}
