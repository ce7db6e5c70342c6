// Date and time formats of the game's server
public static class HelperDateTime
{
	// The server's current time (UTC) as the "time" route sends it
	public const string serverTimeFormat = "yyyy-MM-dd HH:mm:sszzz";
}
