/*
 * Drives player loads and saves through a fixed sequence of steps, leaving the storage work itself
 * to subclasses. Load and Save register a LoadGame or SaveGame per player and start the first
 * storage step. Update then polls them each frame, removing finished loads and moving each save
 * from a local save to a network read, a network save and an optional second local save. Each
 * storage call is preceded by WaitForCallback, and Update skips a save while it is waiting, so the
 * next step runs only once it is no longer waiting and its state has moved on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Persistence
{
    public abstract class PlayerRepositoryBase : IPlayerRepository
    {
        private readonly GameServiceSettings gameServiceSettings;

        /// <summary>
        /// At most one entry per player in each list, since Load and Save return early when that
        /// player already has one.
        /// </summary>
        private List<LoadGame> loadsInProgress = new List<LoadGame>();
        private List<SaveGame> savesInProgress = new List<SaveGame>();

        public PlayerRepositoryBase(GameServiceSettings gameServiceSettings)
        {
            this.gameServiceSettings = gameServiceSettings;

            Instance = this;
        }

        public static PlayerRepositoryBase Instance { get; private set; }

        public static int LoadsInProgress { get; set; }

        public static int SavesInProgress { get; set; }

        protected bool IsShuttingDown { get; set; }

        public virtual void Update(float elapsedTime)
        {
            // Finished loads are stopped and removed; i-- compensates for RemoveAt shifting the
            // next item into the current slot.
            for (int i = 0; i < loadsInProgress.Count; i++)
            {
                LoadGame loadGame = loadsInProgress[i];
                LoadGame.LoadGameState loadState = loadGame.CurrentLoadingState;
                if (loadState == LoadGame.LoadGameState.Finished)
                {
                    loadGame.StopLoad();
                    loadsInProgress.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < savesInProgress.Count; i++)
            {
                SaveGame saveGame = savesInProgress[i];
                // A save still waiting on a storage call is left alone until a later Update.
                if (!saveGame.IsWaitingOnCallback)
                {
                    switch (saveGame.CurrentSaveState)
                    {
                        // After the local save, the latest network data is read before writing to
                        // the network.
                        case SaveGame.SaveGameState.SavedLocally:
                            saveGame.WaitForCallback();
                            LoadNetworkData(saveGame);
                            break;

                        // A corrupted network save takes the same path as a successful read and
                        // goes on to the network save.
                        case SaveGame.SaveGameState.LatestNetworkDataLoaded:
                        case SaveGame.SaveGameState.NetworkSaveCorrupted:
                            saveGame.WaitForCallback();
                            SaveDataToNetwork(saveGame);
                            break;

                        case SaveGame.SaveGameState.SavedToNetwork:
                            // With a positive TimeBetweenSaves the second local save is skipped;
                            // with zero or less the data is written to the machine again after the
                            // network save.
                            if (gameServiceSettings.TimeBetweenSaves > 0.0f)
                            {
                                saveGame.SkipPostNetworkLocalSave();
                            }
                            else
                            {
                                saveGame.WaitForCallback();
                                SaveDataToMachine(saveGame);
                            }
                            break;

                        case SaveGame.SaveGameState.Finished:
                        case SaveGame.SaveGameState.FailedToSaveLocally:
                        case SaveGame.SaveGameState.FailedToSaveToNetwork:
                            // Only a Finished save is repeated when more changes were requested
                            // during it; failed saves are always stopped and removed.
                            if (saveGame.SaveAgainIfDirty &&
                                SaveGame.SaveGameState.Finished == saveGame.CurrentSaveState)
                            {
                                if (IsShuttingDown)
                                {
                                    saveGame.StopSave(true);
                                    savesInProgress.RemoveAt(i);
                                    i--;
                                }
                                else
                                {
                                    // The same SaveGame stays in the list and begins the cycle
                                    // again with a local save.
                                    saveGame.StopSave(false);

                                    saveGame.StartSave();
                                    saveGame.WaitForCallback();
                                    SaveDataToMachine(saveGame);
                                }
                            }
                            else
                            {
                                saveGame.StopSave(true);
                                savesInProgress.RemoveAt(i);
                                i--;
                            }
                            break;

                        case SaveGame.SaveGameState.FailedToLoadNetworkData:
                            saveGame.StopSave(true);
                            savesInProgress.RemoveAt(i);
                            i--;
                            break;

                        // The save is removed first; local data is then deleted only while the
                        // profile's failed network read count is below 3, so 2 deletes it and 3
                        // keeps it.
                        case SaveGame.SaveGameState.FailedToSaveLocallyAfterNetworkSave:
                            saveGame.StopSave(true);
                            savesInProgress.RemoveAt(i);
                            i--;
                            if (saveGame.Profile.PlayerSettings.NumberOfFailedNetworkReads < 3)
                            {
                                DeleteLocalData(saveGame.Profile, saveGame.PlayerId);
                            }
                            break;
                    }
                }
            }
        }

        public void Load(IPlayerProfile profile, PlayerId playerId)
        {
            // A second Load for a player whose load is still running is ignored.
            for (int i = 0; i < loadsInProgress.Count; i++)
            {
                LoadGame checkLoadGame = loadsInProgress[i];
                if (checkLoadGame.PlayerId == playerId)
                {
                    return;
                }
            }

            LoadGame loadGame = new LoadGame(profile);
            loadsInProgress.Add(loadGame);

            // Local and network reads are both started at once; Update removes the load when it
            // reports Finished.
            loadGame.StartLoad();

            LoadLocalData(loadGame);
            LoadNetworkData(loadGame);
        }


        public void Save(IPlayerProfile profile, PlayerId playerId, Action onSaveCompleted, bool forceSave)
        {
            for (int i = 0; i < savesInProgress.Count; i++)
            {
                SaveGame saveGame = savesInProgress[i];
                if (saveGame.PlayerId == playerId)
                {
                    // A save already running for this player absorbs the request: the callback is
                    // queued, and a repeat is requested only for a forced save with pending
                    // changes, never clearing an earlier request.
                    saveGame.AddCompletedCallback(onSaveCompleted);
                    saveGame.SaveAgainIfDirty = saveGame.SaveAgainIfDirty ||
                                                (forceSave && (profile.Stats.HasChanges ||
                                                               profile.Challenges.HasChanges ||
                                                               profile.PlayerSettings.HasChanges));

                    return;
                }
            }

            // With no pending changes the callback runs immediately and nothing is written, even
            // for a forced save.
            if (!(profile.Stats.HasChanges || profile.Challenges.HasChanges || profile.PlayerSettings.HasChanges))
            {
                if (onSaveCompleted != null)
                {
                    onSaveCompleted();
                }

                return;
            }
            // While Stats.TimeSinceLastSave is positive, an unforced save completes at once
            // without writing; a forced save bypasses only this check.
            if (profile.Stats.TimeSinceLastSave > 0.0f && !forceSave)
            {
                if (onSaveCompleted != null)
                {
                    onSaveCompleted();
                }

                return;
            }
            else
            {
                // Setting TimeSinceLastSave to TimeBetweenSaves makes later unforced saves return
                // early until it drops to zero or below.
                profile.Stats.TimeSinceLastSave = gameServiceSettings.TimeBetweenSaves;
            }

            SaveGame loadGame = new SaveGame(profile);
            loadGame.AddCompletedCallback(onSaveCompleted);
            savesInProgress.Add(loadGame);

            loadGame.StartSave();

            // Only the local save is started here; Update performs the remaining steps.
            SaveDataToMachine(loadGame);
        }

        public void Delete(IPlayerProfile profile, PlayerId playerId)
        {
            // Local data is deleted only after the network delete succeeds, and the profile is
            // reset and force-saved only when both succeed.
            if (DeleteNetworkData(profile, playerId))
            {
                if (DeleteLocalData(profile, playerId))
                {
                    profile.PlayerSettings.Reset();
                    profile.Stats.ResetAll();
                    profile.Challenges.Reset();
                    profile.Stats.Id += 10u;

                    Save(profile, playerId, null, true);
                }
            }
        }

        /// <summary>
        /// Counts items by enumerating them; a null collection counts as 0.
        /// </summary>
        private int CountChallenges(IEnumerable challenges)
        {
            int count = 0;
            if (challenges == null)
            {
                return count;
            }

            foreach (var challenge in challenges)
            {
                count++;
            }
            return count;
        }

        private int CountStats(IStatTracker stats)
        {
            int statsCount = 0;
            for (int i = 0; i < StatTracker.PersistedStats.Length; i++)
            {
                int value;
                int previousValue;
                if (stats.TryGet(StatTracker.PersistedStats[i], out value, out previousValue))
                {
                    statsCount++;
                }
            }

            return statsCount;
        }

        protected abstract void LoadLocalData(LoadGame loadGame);

        /// <summary>
        /// Typed as INetworkGameLoader so that Load passes a LoadGame and Update passes a SaveGame
        /// to the same method.
        /// </summary>
        protected abstract void LoadNetworkData(INetworkGameLoader loadGame);

        protected abstract void SaveDataToNetwork(SaveGame saveGame);

        protected abstract void SaveDataToMachine(SaveGame saveGame);

        protected abstract bool DeleteLocalData(IPlayerProfile profile, PlayerId playerId);

        protected abstract bool DeleteNetworkData(IPlayerProfile profile, PlayerId playerId);
    }
}
