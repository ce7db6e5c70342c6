// Stands in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): each saved game is a file in a
// local folder (env var SAVEDGAMES_PATH, else "savedgames"); its description and played time sit beside it in "<name>.meta".
using System;
using System.IO;

namespace GooglePlayGames.BasicApi
{
	public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

	public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		string Filename { get; }
		string Description { get; }
		TimeSpan TotalTimePlayed { get; }
	}

	public struct SavedGameMetadataUpdate
	{
		public string UpdatedDescription { get; private set; }
		public TimeSpan? UpdatedPlayedTime { get; private set; }

		public struct Builder
		{
			string description;
			TimeSpan? playedTime;

			public Builder WithUpdatedDescription(string description)
			{
				this.description = description;
				return this;
			}

			public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
			{
				playedTime = newPlayedTime;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate { UpdatedDescription = description, UpdatedPlayedTime = playedTime };
			}
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
	}

	// Only one copy exists (the local file), so there is never a conflict to resolve.
	class LocalSavedGameClient : ISavedGameClient
	{
		class Metadata : ISavedGameMetadata
		{
			public bool IsOpen { get; set; }
			public string Filename { get; set; }
			public string Description { get; set; }
			public TimeSpan TotalTimePlayed { get; set; }
		}

		static string Folder => Environment.GetEnvironmentVariable("SAVEDGAMES_PATH") is string p && p != "" ? p : "savedgames";

		static string PathOf(string filename) => Path.Combine(Folder, filename);

		/// <summary>
		/// This stub calls back at once on the calling thread, whereas the plugin delivers the
		/// callback later on the game thread.
		/// </summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
		{
			if (!PlayGamesPlatform.Instance.localUser.authenticated) { completedCallback(SavedGameRequestStatus.AuthenticationError, null); return; }
			// Any name the file system allows is accepted here, whereas the plugin accepts only 1
			// to 100 letters, digits, '-', '.', '_' and '~'.
			if (string.IsNullOrEmpty(filename) || filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) { completedCallback(SavedGameRequestStatus.BadInputError, null); return; }
			Metadata game = new Metadata { IsOpen = true, Filename = filename };
			string meta = PathOf(filename) + ".meta";
			if (File.Exists(meta))
			{
				string[] lines = File.ReadAllLines(meta);
				game.Description = lines[0];
				game.TotalTimePlayed = TimeSpan.FromTicks(long.Parse(lines[1]));
			}
			completedCallback(SavedGameRequestStatus.Success, game);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			if (metadata == null || !metadata.IsOpen) { completedCallback(SavedGameRequestStatus.BadInputError, null); return; }
			string path = PathOf(metadata.Filename);
			completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
		{
			if (metadata == null || !metadata.IsOpen || updatedBinaryData == null) { completedCallback(SavedGameRequestStatus.BadInputError, null); return; }
			Metadata saved = new Metadata
			{
				Filename = metadata.Filename,
				Description = updateForMetadata.UpdatedDescription ?? metadata.Description,
				TotalTimePlayed = updateForMetadata.UpdatedPlayedTime ?? metadata.TotalTimePlayed
			};
			Directory.CreateDirectory(Folder);
			File.WriteAllBytes(PathOf(saved.Filename), updatedBinaryData);
			File.WriteAllLines(PathOf(saved.Filename) + ".meta", new[] { saved.Description ?? "", saved.TotalTimePlayed.Ticks.ToString() });
			if (metadata is Metadata open) open.IsOpen = false;
			completedCallback(SavedGameRequestStatus.Success, saved);
		}
	}
}
