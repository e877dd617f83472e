/*
 * Stores the local player's settings, stats and challenges in two places: a file under
 * directoryPath keyed by a fixed player id, and a Google Play Games saved-game slot. A load
 * reports the local read at once. It then either reports defaults when Play Games or its
 * saved-game client is missing, or opens the slot, reads its bytes and deserializes them. A save
 * writes the file, reports it as an unfinished local save, then opens the slot and commits the
 * serialized data. The pending load or save stays in a field until its last callback clears it.
 */
using System;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;
using Dramelix;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace Dramelix.PlatformSpecific.Persistence
{
   /// <summary>
   /// Persists the local player's information.
   /// </summary>
   /// <remarks>
   /// Not thread safe.
   /// </remarks>
   public sealed class AndroidPlayerRepository : PlayerRepositoryBase
   {
      /// <summary>
      /// Pretend there is a player id because we don't have a place to set actual profile IDs on Android.
      /// </summary>
      private const int FakePlayerId = 12360;

      /// <summary>
      /// Folder the local save file is read from and written to.
      /// </summary>
      private readonly string directoryPath;

      /// <summary>
      /// The pending cloud load and the pending save. Each is set when an asynchronous Play Games
      /// operation starts, callbacks return early once it's null, and a new request replaces one
      /// still pending.
      /// </summary>
      private INetworkGameLoader loadGame;
      private SaveGame saveGame;


      public AndroidPlayerRepository(GameServiceSettings gameServiceSettings, string directoryPath)
         : base(gameServiceSettings)
      {
         this.directoryPath = directoryPath;
         this.HasAttemptedLoad = false;
      }


      public event EventHandler<EventArgs> StorageReady;


      /// <summary>
      /// Stays false until a local file has loaded or a cloud read has ended, whether that read
      /// succeeded or not.
      /// </summary>
      public bool HasAttemptedLoad { get; private set; }


      protected override void LoadLocalData(LoadGame loadGame)
      {
         IPlayerSettings settings;
         IStatTracker stats;
         ChallengeData challenges;
         var playerId = new PlayerId(PlayerType.ANDROID_USER, FakePlayerId, 0);

         // The read result is passed on even when no file was loaded; only a successful file load
         // marks the attempt and raises StorageReady.
         bool loaded = PlayerRepositorySharedUtilities.LoadFromFile(loadGame.Profile, playerId, this.directoryPath, out settings, out stats, out challenges);
         loadGame.OnLocalReadSucceeded(settings, stats, challenges);

         if (loaded)
         {
            this.HasAttemptedLoad = true;
            if (StorageReady != null)
            {
               StorageReady(this, EventArgs.Empty);
            }
         }
      }


      protected override void LoadNetworkData(INetworkGameLoader loadGame)
      {
         // Without a Play Games instance or saved-game client, free-to-play settings, a new stat
         // tracker for the profile and empty challenges are reported as a successful network read.
         // This branch neither raises StorageReady nor sets HasAttemptedLoad.
         bool useDefaults = GooglePlayGames.PlayGamesPlatform.Instance == null ||
            GooglePlayGames.PlayGamesPlatform.Instance.SavedGame == null;

         if (useDefaults)
         {
            var settings = new PlayerSettings(isFreeToPlay: true);
            var stats = new Bellalin.Common.Models.Stats.StatTracker(loadGame.Profile);
            var challenges = new ChallengeData();

            loadGame.OnNetworkReadSucceeded(settings, stats, challenges);
         }
         else
         {
            // Kept for OnSavedGameOpenedForLoading and OnSavedGameDataRead, which finish this
            // load.
            this.loadGame = loadGame;

            var savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            // Opens the cloud slot "dramelix.sav", reading from cache when available; the result is
            // handled in OnSavedGameOpenedForLoading.
            savedGameClient.OpenWithAutomaticConflictResolution("dramelix.sav", DataSource.ReadCacheOrNetwork,
                                                                ConflictResolutionStrategy.UseUnmerged, OnSavedGameOpenedForLoading);
         }
      }


      protected override void SaveDataToMachine(SaveGame saveGame)
      {
         var playerId = new PlayerId(PlayerType.ANDROID_USER, FakePlayerId, 0);
         PlayerRepositorySharedUtilities.SaveToFile(playerId, saveGame.Profile.PlayerSettings, saveGame.Profile.Stats, saveGame.Profile.Challenges, this.directoryPath);
         // The file write is reported with isFinished false because the cloud commit may still
         // follow.
         saveGame.OnLocalSaveSucceeded(isFinished: false);

         if (GooglePlayGames.PlayGamesPlatform.Instance != null && GooglePlayGames.PlayGamesPlatform.Instance.SavedGame != null)
         {
            // Saving on Android is more complicated and asynchronous
            this.saveGame = saveGame;

            var savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.OpenWithAutomaticConflictResolution("dramelix.sav", DataSource.ReadCacheOrNetwork,
                                                                ConflictResolutionStrategy.UseUnmerged, OnSavedGameOpenedForSaving);
         }
      }


      protected override void SaveDataToNetwork(SaveGame saveGame)
      {
         // Reported as succeeding at once; the cloud copy is written by the save path started in
         // SaveDataToMachine.
         saveGame.OnNetworkSaveSucceeded();
      }


      /// <summary>
      /// Neither this method nor DeleteNetworkData removes anything; both return false.
      /// </summary>
      protected override bool DeleteLocalData(IPlayerProfile profile, PlayerId playerId)
      {
         return false;
      }


      protected override bool DeleteNetworkData(IPlayerProfile profile, PlayerId playerId)
      {
         return false;
      }


      private void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
      {
         // With no pending save, there is nothing to report this result to.
         if (this.saveGame == null)
         {
            return;
         }

         // The commit outcome is reported through the local-save callbacks, again with isFinished
         // false, and the pending save is then cleared.
         if (status == SavedGameRequestStatus.Success)
         {
            saveGame.OnLocalSaveSucceeded(isFinished: false);
         }
         else
         {
            saveGame.OnLocalSaveFailed();
         }

         this.saveGame = null;
      }


      private void OnSavedGameOpenedForSaving(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
      {
         if (this.saveGame == null)
         {
            return;
         }

         if (GooglePlayGames.PlayGamesPlatform.Instance == null)
         {
            saveGame.OnLocalSaveFailed();
            return;
         }

         var savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
         SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
         // The description carries the local time of the save.
         builder = builder.WithUpdatedDescription("Saved game at " + DateTime.Now);

         SavedGameMetadataUpdate updatedMetadata = builder.Build();
         // Serializes the pending save's player id, settings, stats and challenges. A null result,
         // like a null slot, ends the save as a failure before anything is committed.
         byte[] savedGame = PlayerRepositorySharedUtilities.CreateSaveBinary(saveGame.PlayerId, saveGame.Settings, saveGame.Stats, saveGame.Challenges);

         if (savedGame == null)
         {
            saveGame.OnLocalSaveFailed();
            return;
         }

         if (game == null)
         {
            saveGame.OnLocalSaveFailed();
            return;
         }

         // Writes the bytes and the new metadata to the opened slot; the outcome arrives in
         // OnSavedGameWritten.
         savedGameClient.CommitUpdate(game, updatedMetadata, savedGame, OnSavedGameWritten);
      }


      private void OnSavedGameOpenedForLoading(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
      {
         if (this.loadGame == null)
         {
            return;
         }

         // If the platform is gone, the pending load stays set and nothing is reported.
         if (GooglePlayGames.PlayGamesPlatform.Instance == null)
         {
            return;
         }

         if (status == SavedGameRequestStatus.Success)
         {
            var savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
            // The read result arrives in OnSavedGameDataRead, which finishes the load.
            savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
         }
         else
         {
            // A failed open ends the load here: the failure is reported with false, the pending
            // load is cleared, the attempt is marked, and StorageReady is raised.
            loadGame.OnNetworkReadFailed(false);
            this.loadGame = null;
            this.HasAttemptedLoad = true;

            if (StorageReady != null)
            {
               StorageReady(this, EventArgs.Empty);
            }
         }
      }


      private void OnSavedGameDataRead(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] data)
      {
         if (status == SavedGameRequestStatus.Success)
         {
            IPlayerSettings settings;
            IStatTracker stats;
            ChallengeData challenges;

            // Rebuilds settings, stats and challenges from the bytes for the pending load's
            // profile and player id.
            PlayerRepositorySharedUtilities.LoadFromSaveBinary(data, this.loadGame.Profile, this.loadGame.PlayerId, out settings, out stats, out challenges);

            this.loadGame.OnNetworkReadSucceeded(settings, stats, challenges);
         }
         else
         {
            this.loadGame.OnNetworkReadFailed(false);
         }

         // Both outcomes end the load. The pending load is cleared only after its callback has
         // run, then the attempt is marked and StorageReady is raised.
         this.loadGame = null;
         this.HasAttemptedLoad = true;

         if (StorageReady != null)
         {
            StorageReady(this, EventArgs.Empty);
         }
      }
   }
}
