// Stands in for Google Play Games' PlayGamesPlatform: sign-in answers a local player (no Google account is asked);
// Activate makes it the Social platform, so Social.localUser is that player. Saved games: GooglePlayGamesSavedGame.cs.
using System;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		public bool authenticated { get; internal set; }
		public string id => authenticated ? PlayGamesPlatform.LocalPlayerId : string.Empty;
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		public const string LocalPlayerId = "local-player";

		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

		public ILocalUser localUser => user;

		public ISavedGameClient SavedGame { get; } = new LocalSavedGameClient();

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public void Authenticate(Action<bool> callback)
		{
			user.authenticated = true;
			callback?.Invoke(true);
		}
	}
}
