/*
 * Tracks one save of the profile's settings, stats and challenges through local and network
 * writes, with each step reported through the On... callbacks. StartSave takes the models' change
 * flags and clears them, and StopSave puts back any that were not saved, decrements the shared
 * save counter and can run completion callbacks. The state moves from SavingLocally through
 * network read and save states to Finished or a failure state. DateLastSynced serves as a version
 * raised once per network save. Repeated corrupted network reads start a fresh save under a new
 * Id, and the old Id and version are kept so a failure can restore them.
 */
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Bellalin.Common.Models.Persistence
{
    public class SaveGame : INetworkGameLoader
    {
        public enum SaveGameState
        {
            Pending,
            SavingLocally,
            SavedLocally,
            LatestNetworkDataLoaded,
            FailedToLoadNetworkData,
            SavedToNetwork,
            Finished,
            FailedToSaveLocally,
            FailedToSaveToNetwork,
            FailedToSaveLocallyAfterNetworkSave,
            NetworkSaveCorrupted
        }

        #region Fields

        private bool hasMergedLocalData = false;
        private bool hasMergedNetworkData = false;

        private Utilities.Tuple<IPlayerSettings, IStatTracker, ChallengeData> pendingNetworkData;

        private Stopwatch stopwatch;

        /// <summary>
        /// Return values of MarkAsLatest on the stats and settings, taken when a network save
        /// succeeds.
        /// </summary>
        private int[] pendingStatDeltas;
        private int[,] pendingLevelDeltas;

        /// <summary>
        /// Set when three corrupted reads start a fresh network save; the Id and DateLastSynced
        /// held before it are kept so a failed save can restore them.
        /// </summary>
        private bool isCorruptedNetworkSave;
        private uint corruptedId;
        private uint corruptedVersion;

        /// <summary>
        /// Created on first use; the callbacks run and are cleared only by StopSave(true), so they
        /// carry over past a save stopped with false.
        /// </summary>
        private List<Action> onSaveCompletedCallbacks;

        #endregion Fields

        public SaveGame(IPlayerProfile profile)
        {
            Profile = profile;
            CurrentSaveState = SaveGameState.Pending;

            this.Settings = profile.PlayerSettings;
            this.Stats = profile.Stats;
            this.Challenges = profile.Challenges;

            stopwatch = new Stopwatch();
        }

        /// <summary>
        /// The current save state.
        /// </summary>
        public SaveGameState CurrentSaveState { get; private set; }

        public IPlayerProfile Profile { get; private set; }

        /// <summary>
        /// The unique ID identifying the current player.
        /// </summary>
        public PlayerId PlayerId
        {
            get { return Profile.PlayerId; }
        }

        /// <summary>
        /// Player-level settings that persist between play sessions.
        /// </summary>
        public IPlayerSettings Settings { get; private set; }

        /// <summary>
        /// History of stats recorded during previous play-sessions.
        /// </summary>
        public IStatTracker Stats { get; private set; }

        /// <summary>
        /// The state of completion of challenges.
        /// </summary>
        public IChallengeMaker Challenges { get; private set; }

        public float ElapsedSeconds { get { return (float)stopwatch.Elapsed.TotalSeconds; } }

        /// <summary>
        /// How many times local data was successfully saved.
        /// </summary>
        public int NumberOfTimesLocalDataSaved { get; private set; }

        public bool NetworkDataSaved { get; private set; }

        /// <summary>
        /// Set by WaitForCallback and cleared by every result handler below.
        /// </summary>
        public bool IsWaitingOnCallback { get; private set; }

        public bool SaveAgainIfDirty { get; set; }

        /// <summary>
        /// These three flags hold the models' HasChanges taken at StartSave; a successful local
        /// save clears them and StopSave folds them back into the models.
        /// </summary>
        public bool ChallengesAreDirty { get; set; }

        public bool SettingsAreDirty { get; set; }

        public bool StatsAreDirty { get; set; }

        public void AddCompletedCallback(Action onSaveCompleted)
        {
            if (onSaveCompleted != null)
            {
                if (onSaveCompletedCallbacks == null)
                {
                    onSaveCompletedCallbacks = new List<Action>();
                }

                onSaveCompletedCallbacks.Add(onSaveCompleted);
            }
        }

        public void StartSave()
        {
            PlayerRepositoryBase.SavesInProgress++;
            CurrentSaveState = SaveGameState.SavingLocally;
            NumberOfTimesLocalDataSaved = 0;

            // Moves 0, which LoadGame treats as never synced, to 1 before the data is written.
            if (this.Stats.DateLastSynced == 0)
            {
                this.Stats.DateLastSynced += 1;
            }

            // Clearing the models' flags means edits made during the save set HasChanges again and
            // survive this save.
            ChallengesAreDirty = this.Challenges.HasChanges;
            this.Challenges.HasChanges = false;

            SettingsAreDirty = this.Settings.HasChanges;
            this.Settings.HasChanges = false;

            StatsAreDirty = this.Stats.HasChanges;
            this.Stats.HasChanges = false;

            SaveAgainIfDirty = false;

            stopwatch.Reset();
            stopwatch.Start();
        }

        /// <summary>
        /// HasChanges is combined with any dirty flag a local save did not clear, so changes from a
        /// failed save are kept for the next one.
        /// </summary>
        public void StopSave(bool fireCompletion)
        {
            this.Challenges.HasChanges = this.Challenges.HasChanges || ChallengesAreDirty;
            this.Settings.HasChanges = this.Settings.HasChanges || SettingsAreDirty;
            this.Stats.HasChanges = this.Stats.HasChanges || StatsAreDirty;

            PlayerRepositoryBase.SavesInProgress--;
            stopwatch.Stop();

            if (onSaveCompletedCallbacks != null)
            {
                if (fireCompletion)
                {
                    foreach (var action in onSaveCompletedCallbacks)
                    {
                        action();
                    }

                    onSaveCompletedCallbacks.Clear();
                }
            }
        }

        public void WaitForCallback()
        {
            IsWaitingOnCallback = true;
        }

        /// <summary>
        /// The count lets OnLocalSaveFailed tell a first local save from a later one; only an
        /// unfinished save in SavingLocally moves to SavedLocally, and every other case ends as
        /// Finished.
        /// </summary>
        public void OnLocalSaveSucceeded(bool isFinished)
        {
            IsWaitingOnCallback = false;
            NumberOfTimesLocalDataSaved += 1;

            ChallengesAreDirty = false;
            SettingsAreDirty = false;
            StatsAreDirty = false;

            if (CurrentSaveState == SaveGameState.SavingLocally && !isFinished)
            {
                CurrentSaveState = SaveGameState.SavedLocally;
            }
            else
            {
                CurrentSaveState = SaveGameState.Finished;
            }
        }

        public void OnLocalSaveFailed()
        {
            IsWaitingOnCallback = false;
            CurrentSaveState = SaveGameState.FailedToSaveLocally;

            // A failure after an earlier local success rolls back a fresh network save by
            // restoring the kept Id and version and setting the corrupted-read count back to 3.
            if (NumberOfTimesLocalDataSaved > 0)
            {
                if (isCorruptedNetworkSave)
                {
                    this.Stats.Id = corruptedId;
                    this.Stats.DateLastSynced = corruptedVersion;
                    this.Settings.NumberOfFailedNetworkReads = 3;
                }

                CurrentSaveState = SaveGameState.FailedToSaveLocallyAfterNetworkSave;
            }
        }

        public void OnNetworkReadSucceeded(IPlayerSettings networkSettings, IStatTracker networkStats, ChallengeData networkChallenges)
        {
            IsWaitingOnCallback = false;
            CurrentSaveState = SaveGameState.LatestNetworkDataLoaded;

            // Network data is merged only when it is newer; the version is then raised for the
            // copy about to be written, for example held 5 against network 4 skips the merge and
            // becomes 6.
            if (this.Stats.DateLastSynced < networkStats.DateLastSynced)
            {
                PlayerSettings.Merge(networkSettings, this.Settings, false);
                StatTracker.Merge(networkStats, this.Stats, false);
                ChallengeMaker.Merge(networkChallenges, this.Challenges);
            }

            this.Stats.DateLastSynced += 1;
        }

        public void OnNetworkReadFailed(bool isNetworkSaveFileCorrupted)
        {
            IsWaitingOnCallback = false;

            if (isNetworkSaveFileCorrupted)
            {
                this.Settings.NumberOfFailedNetworkReads += 1;
            }

            // At three, for example a count of 2 plus this corrupted read, the count resets to 0
            // and the old Id and version are kept; the Id then goes up by one and DateLastSynced
            // drops to 0. A later load holding the old Id will then take the network copy whole
            // through LoadGame's higher-Id branch.
            if (this.Settings.NumberOfFailedNetworkReads >= 3)
            {
                this.Settings.NumberOfFailedNetworkReads = 0;

                isCorruptedNetworkSave = true;
                corruptedId = this.Stats.Id;
                corruptedVersion = this.Stats.DateLastSynced;

                this.Stats.Id += 1;
                this.Stats.DateLastSynced = 0;

                CurrentSaveState = SaveGameState.NetworkSaveCorrupted;
            }
            else
            {
                CurrentSaveState = SaveGameState.FailedToSaveToNetwork;
            }
        }

        public void OnNetworkSaveSucceeded()
        {
            IsWaitingOnCallback = false;
            NetworkDataSaved = true;
            CurrentSaveState = SaveGameState.SavedToNetwork;

            pendingStatDeltas = this.Stats.MarkAsLatest();
            pendingLevelDeltas = this.Settings.MarkAsLatest();
        }

        public void OnNetworkSaveFailed()
        {
            IsWaitingOnCallback = false;

            // This undoes the +1 made in OnNetworkReadSucceeded; otherwise, as after
            // NetworkSaveCorrupted, the Id and version kept before the fresh save are restored.
            if (CurrentSaveState == SaveGameState.LatestNetworkDataLoaded)
            {
                this.Stats.DateLastSynced -= 1;
            }
            else
            {
                this.Stats.Id = corruptedId;
                this.Stats.DateLastSynced = corruptedVersion;
                this.Settings.NumberOfFailedNetworkReads = 3;
            }

            CurrentSaveState = SaveGameState.FailedToSaveToNetwork;
        }

        /// <summary>
        /// Ends the save as Finished without waiting for another local save result.
        /// </summary>
        public void SkipPostNetworkLocalSave()
        {
            IsWaitingOnCallback = false;
            CurrentSaveState = SaveGameState.Finished;
        }
    }
}
