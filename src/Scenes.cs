// Names of the game's scenes in the build settings
public static class Scenes {
    /// <summary>
    /// Scenes are loaded by name, so renaming one here or in the editor breaks loading.
    /// </summary>
    public const string Loading = "Loading";
    public const string Register = "Register";
    public const string Game = "Game";
}
