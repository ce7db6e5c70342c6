/*
 * Saved settings: sound and music on by default, language unset.
 */
using System;

[Serializable]
public class SettingsData
{
	public bool isSoundOn = true;
	public bool isMusicOn = true;
	public string language;
}
