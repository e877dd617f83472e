// Stand-in for Google Play Games (not on this machine): the platform answers as a service that is
// present but has no signed-in account, so every request reports failure or empty data.
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	/// <summary>The Play Games client; with no account, scores, steps and saved games all fail.</summary>
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;

		PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			this.SavedGame = configuration.EnableSavedGames ? new NoAccountSavedGameClient() : null;
		}

		/// <summary>Set by InitializeInstance; null before it.</summary>
		public static PlayGamesPlatform Instance
		{
			get { return instance; }
		}

		public static bool DebugLogEnabled { get; set; }

		/// <summary>The saved-game client (null unless the configuration enabled saved games); every open fails since nobody is signed in.</summary>
		public ISavedGameClient SavedGame { get; private set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform(configuration);
		}

		/// <summary>Makes this the active social platform (creating it with the default configuration if needed).</summary>
		public static PlayGamesPlatform Activate()
		{
			if (instance == null)
			{
				InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
			}

			return instance;
		}

		/// <summary>Calls back at once with invalid, empty data: there is no account to read scores for.</summary>
		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			callback(new LeaderboardScoreData());
		}

		/// <summary>Calls back false: incremental achievements need a signed-in account.</summary>
		public void SetStepsAtLeast(string achievementId, int steps, Action<bool> callback)
		{
			callback(false);
		}

		/// <summary>Saved-game client of a platform with no signed-in account.</summary>
		class NoAccountSavedGameClient : ISavedGameClient
		{
			public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
			{
				callback(SavedGameRequestStatus.AuthenticationError, null);
			}

			public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
			{
				completedCallback(SavedGameRequestStatus.AuthenticationError, null);
			}

			public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
			{
				callback(SavedGameRequestStatus.AuthenticationError, null);
			}
		}
	}
}
