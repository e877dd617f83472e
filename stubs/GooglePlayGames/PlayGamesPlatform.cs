// Stand-in for Google Play Games (not on this machine): the platform answers for the account that
// Social signs in. With none, every request reports failure or empty data; with one, leaderboards
// list the scores Social keeps, incremental achievements keep their steps for the run, and saved
// games are files in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	/// <summary>The Play Games client; with no signed-in account, scores, steps and saved games all fail.</summary>
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;

		readonly Dictionary<string, int> steps = new Dictionary<string, int>();

		PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			this.SavedGame = configuration.EnableSavedGames ? new SavedGameClient() : null;
		}

		/// <summary>Set by InitializeInstance; null before it.</summary>
		public static PlayGamesPlatform Instance
		{
			get { return instance; }
		}

		public static bool DebugLogEnabled { get; set; }

		/// <summary>The saved-game client (null unless the configuration enabled saved games); every open fails while nobody is signed in.</summary>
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

		/// <summary>
		/// Calls back with the board's scores, best first: the signed-in player is the only player
		/// here, so whichever page is asked for it holds the player's own best, if one was reported.
		/// With nobody signed in the data is invalid and empty.
		/// </summary>
		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			long best;
			if (!Social.localUser.authenticated)
			{
				callback(new LeaderboardScoreData());
			}
			else
			{
				callback(new LeaderboardScoreData(Social.BestScores.TryGetValue(leaderboardId, out best) ? new IScore[] { new Score(Social.localUser.id, 1, best) } : new IScore[0]));
			}
		}

		/// <summary>Raises the achievement's kept steps to at least steps; calls back false when nobody is signed in.</summary>
		public void SetStepsAtLeast(string achievementId, int steps, Action<bool> callback)
		{
			if (Social.localUser.authenticated)
			{
				int current;
				this.steps[achievementId] = this.steps.TryGetValue(achievementId, out current) ? Math.Max(current, steps) : steps;
			}
			callback(Social.localUser.authenticated);
		}

		/// <summary>One leaderboard entry.</summary>
		class Score : IScore
		{
			public Score(string userID, int rank, long value)
			{
				this.userID = userID;
				this.rank = rank;
				this.value = value;
			}

			public string userID { get; private set; }

			public int rank { get; private set; }

			public long value { get; private set; }
		}

		/// <summary>An opened saved game: the file that holds it.</summary>
		class SavedGameMetadata : ISavedGameMetadata
		{
			public string Path;
		}

		/// <summary>Saved games of the signed-in player, one file each under the data folder's SavedGames/&lt;player id&gt;.</summary>
		class SavedGameClient : ISavedGameClient
		{
			/// <summary>Opens (and so creates) the named save; fails while nobody is signed in.</summary>
			public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
			{
				if (!Social.localUser.authenticated)
				{
					callback(SavedGameRequestStatus.AuthenticationError, null);
					return;
				}

				callback(SavedGameRequestStatus.Success, new SavedGameMetadata { Path = System.IO.Path.Combine(Application.persistentDataPath, "SavedGames", Social.localUser.id, filename) });
			}

			/// <summary>Reads the opened save's data; a save never committed holds none (null).</summary>
			public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
			{
				string path = ((SavedGameMetadata)metadata).Path;
				completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : null);
			}

			/// <summary>Writes the data to the opened save's file.</summary>
			public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
			{
				string path = ((SavedGameMetadata)metadata).Path;
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
				File.WriteAllBytes(path, updatedBinaryData);
				callback(SavedGameRequestStatus.Success, metadata);
			}
		}
	}
}
