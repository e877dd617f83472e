/*
 * Merges a player's local save and online save into the profile's settings, stats and challenges,
 * with the two reads finishing in either order. StartLoad and StopLoad bracket the load and keep
 * the shared load counter and the timer. Each read callback applies its data, skips it, or, when
 * network data arrives before local data, parks it until the local result comes in. A higher stats
 * Id on the network side replaces the held data whole unless a legacy save was seen; otherwise the
 * copy with the later DateLastSynced is merged in. MarkLoadAsFinished then applies post-load fixes
 * and sets the state to Finished.
 */
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;
using System;
using System.Diagnostics;

namespace Bellalin.Common.Models.Persistence
{
    /// <summary>
    /// Stores data that is relevant to a current game in progress.
    /// </summary>
    public class LoadGame : INetworkGameLoader
    {
        /// <summary>
        /// Pending until StartLoad, InProgress after it, and Finished once MarkLoadAsFinished runs;
        /// StopLoad leaves it unchanged.
        /// </summary>
        public enum LoadGameState
        {
            Pending,
            InProgress,
            Finished
        }

        #region Fields

        /// <summary>
        /// Set once local data has been applied, or once parked network data has been taken in its
        /// place; CanPlay reads only this flag.
        /// </summary>
        private bool hasMergedLocalData = false;
        /// <summary>
        /// Set once network data has been applied or found not newer; IsLoaded needs both this flag
        /// and the local one.
        /// </summary>
        private bool hasMergedNetworkData = false;

        private Stopwatch stopwatch;

        /// <summary>
        /// Network result that came before local data was merged, held so its Id and DateLastSynced
        /// are compared against merged local values, then cleared.
        /// </summary>
        private Utilities.Tuple<IPlayerSettings, IStatTracker, ChallengeData> pendingNetworkData;

        /// <summary>
        /// Latched by a local legacy save and never cleared; it blocks the higher-Id reset branch
        /// and forces network data to merge whatever its sync date.
        /// </summary>
        private bool localDataIsLegacySave;

        #endregion Fields

        /// <summary>
        /// Keeps the settings, stats and challenges the profile returns here; every merge and reset
        /// below acts on those objects.
        /// </summary>
        public LoadGame(IPlayerProfile profile)
        {
            Profile = profile;

            this.CurrentLoadingState = LoadGameState.Pending;
            
            this.PlayerSettings = profile.PlayerSettings;
            this.Stats = profile.Stats;
            this.Challenges = profile.Challenges;

            stopwatch = new Stopwatch();
        }

        public LoadGameState CurrentLoadingState { get; private set; }

        public IPlayerProfile Profile { get; private set; }

        /// <summary>
        /// The unique ID identifying the current player.
        /// </summary>
        public PlayerId PlayerId
        {
            get { return Profile.PlayerId; }
        }

        /// <summary>
        /// True when the user can play the game.
        /// False when a network load or save is in progress, or if the user has not decided where to save their player settings.
        /// </summary>
        public bool CanPlay
        {
            get { return hasMergedLocalData; }
        }

        /// <summary>
        /// True when the both local and network settings have been loaded.
        /// Save may only occur of this property is true.
        /// </summary>
        public bool IsLoaded
        {
            get { return hasMergedLocalData && hasMergedNetworkData; }
        }

        public bool FailedToLoadLocalData { get; private set; }

        public bool FailedToLoadNetworkData { get; private set; }

        /// <summary>
        /// Player-level settings that persist between play sessions.
        /// </summary>
        public IPlayerSettings PlayerSettings
        {
            get;
            private set;
        }

        /// <summary>
        /// History of stats recorded during previous play-sessions.
        /// </summary>
        public IStatTracker Stats
        {
            get;
            private set;
        }

        /// <summary>
        /// The state of completion of challenges.
        /// </summary>
        public IChallengeMaker Challenges
        {
            get;
            private set;
        }

        /// <summary>
        /// Seconds since the last StartLoad; the value stops growing at StopLoad.
        /// </summary>
        public float ElapsedSeconds { get { return (float)stopwatch.Elapsed.TotalSeconds; } }

        /// <summary>
        /// Must be paired with StopLoad, which decrements the shared
        /// PlayerRepositoryBase.LoadsInProgress count; the stopwatch is reset so ElapsedSeconds
        /// times only this load.
        /// </summary>
        public void StartLoad()
        {
            PlayerRepositoryBase.LoadsInProgress++;
            this.CurrentLoadingState = LoadGameState.InProgress;

            stopwatch.Reset();
            stopwatch.Start();
        }

        public void StopLoad()
        {
            PlayerRepositoryBase.LoadsInProgress--;
            stopwatch.Stop();
        }

        /// <summary>
        /// Local data is merged only when it was synced later than the data already held, or is a
        /// legacy save; for example held DateLastSynced 4 and local 6 merges, while local 4 is
        /// ignored. Parked network data is then resolved against the merged values.
        /// </summary>
        public void OnLocalReadSucceeded(
            IPlayerSettings localSettings,
            IStatTracker localStats,
            ChallengeData localChallenges)
        {
            if (this.Stats.DateLastSynced < localStats.DateLastSynced || localSettings.IsLegacySave)
            {
                if (localSettings.IsLegacySave)
                {
                    localDataIsLegacySave = true;
                }

                Bellalin.Common.Models.Persistence.PlayerSettings.Merge(localSettings, this.PlayerSettings, true);
                StatTracker.Merge(localStats, this.Stats, true);
                ChallengeMaker.Merge(localChallenges, this.Challenges);
            }

            hasMergedLocalData = true;

            if (pendingNetworkData != null)
            {
                var pendingSettings = pendingNetworkData.One;
                var pendingStats = pendingNetworkData.Two;
                var pendingChallenges = pendingNetworkData.Three;
                
                hasMergedNetworkData = true;

                // Player overrides their online save.
                if (this.Stats.Id < pendingStats.Id && !localDataIsLegacySave)
                {
                    // The network copy carries a higher Id, so held values are wiped before the
                    // network values are merged in with the flag false.
                    this.PlayerSettings.Reset();
                    this.Stats.ResetAll();
                    this.Challenges.Reset();

                    Bellalin.Common.Models.Persistence.PlayerSettings.Merge(pendingSettings, this.PlayerSettings, false);
                    StatTracker.Merge(pendingStats, this.Stats, false);
                    ChallengeMaker.Merge(pendingChallenges, this.Challenges);

                    hasMergedNetworkData = true;
                    MarkLoadAsFinished();
                }
                // Local data is outdated, or this is a legacy save.
                else if (this.Stats.DateLastSynced < pendingStats.DateLastSynced || localDataIsLegacySave)
                {
                    Bellalin.Common.Models.Persistence.PlayerSettings.Merge(pendingSettings, this.PlayerSettings, false);
                    StatTracker.Merge(pendingStats, this.Stats, false);
                    ChallengeMaker.Merge(pendingChallenges, this.Challenges);
                }

                pendingNetworkData = null;
                MarkLoadAsFinished();
            }
        }

        /// <summary>
        /// Finishes only when the network side is settled, because it failed or its data is parked;
        /// otherwise the load waits for the network callback.
        /// </summary>
        public void OnLocalReadFailed()
        {
            FailedToLoadLocalData = true;

            if (FailedToLoadNetworkData || pendingNetworkData != null)
            {
                if (pendingNetworkData != null)
                {
                    var pendingSettings = pendingNetworkData.One;
                    var pendingStats = pendingNetworkData.Two;
                    var pendingChallenges = pendingNetworkData.Three;

                    // Player overrides their online save.
                    if (this.Stats.Id < pendingStats.Id && !localDataIsLegacySave)
                    {
                        // Whether or not this reset runs, the parked network data is merged below
                        // without any DateLastSynced check, and both merged flags are set.
                        this.PlayerSettings.Reset();
                        this.Stats.ResetAll();
                        this.Challenges.Reset();
                    }

                    Bellalin.Common.Models.Persistence.PlayerSettings.Merge(pendingSettings, this.PlayerSettings, false);
                    StatTracker.Merge(pendingStats, this.Stats, false);
                    ChallengeMaker.Merge(pendingChallenges, this.Challenges);

                    hasMergedLocalData = true;
                    hasMergedNetworkData = true;
                    pendingNetworkData = null;
                }

                MarkLoadAsFinished();
            }
        }

        /// <summary>
        /// Data that needs applying while local data is not merged yet is parked in
        /// pendingNetworkData, and OnLocalReadSucceeded or OnLocalReadFailed resolves it later.
        /// </summary>
        public void OnNetworkReadSucceeded(
            IPlayerSettings networkSettings,
            IStatTracker networkStats,
            ChallengeData networkChallenges)
        {
            // Player overrides their online save.
            // Player may only override online save if they have never done a save on their device.
            if (this.Stats.Id < networkStats.Id && !localDataIsLegacySave)
            {
                if (!hasMergedLocalData)
                {
                    pendingNetworkData = new Utilities.Tuple<IPlayerSettings, IStatTracker, ChallengeData>(networkSettings, networkStats, networkChallenges);
                    return;
                }

                this.PlayerSettings.Reset();
                this.Stats.ResetAll();
                this.Challenges.Reset();

                Bellalin.Common.Models.Persistence.PlayerSettings.Merge(networkSettings, this.PlayerSettings, false);
                StatTracker.Merge(networkStats, this.Stats, false);
                ChallengeMaker.Merge(networkChallenges, this.Challenges);

                hasMergedNetworkData = true;
                MarkLoadAsFinished();
            }
            // Online save is out of date.
            else if (this.Stats.DateLastSynced >= networkStats.DateLastSynced && !localDataIsLegacySave)
            {
                // Held data synced at least as late as the network copy, for example 7 against 5,
                // takes nothing from it; the load finishes here even before local data arrives,
                // while CanPlay stays false.
                hasMergedNetworkData = true;
                MarkLoadAsFinished();
            }
            // Online save is newer.
            else
            {
                if (!hasMergedLocalData)
                {
                    pendingNetworkData = new Utilities.Tuple<IPlayerSettings, IStatTracker, ChallengeData>(networkSettings, networkStats, networkChallenges);
                    return;
                }

                Bellalin.Common.Models.Persistence.PlayerSettings.Merge(networkSettings, this.PlayerSettings, false);
                StatTracker.Merge(networkStats, this.Stats, false);
                ChallengeMaker.Merge(networkChallenges, this.Challenges);

                hasMergedNetworkData = true;
                MarkLoadAsFinished();
            }
        }

        /// <summary>
        /// Finishes only when the local side is settled, either failed or merged. A corrupted
        /// network file raises NumberOfFailedNetworkReads, capped at 3, which is the count at which
        /// SaveGame.OnNetworkReadFailed starts a fresh network save.
        /// </summary>
        public void OnNetworkReadFailed(bool isNetworkSaveFileCorrupted)
        {
            FailedToLoadNetworkData = true;

            if (FailedToLoadLocalData || hasMergedLocalData)
            {
                MarkLoadAsFinished();
            }

            if (isNetworkSaveFileCorrupted)
            {
                this.PlayerSettings.NumberOfFailedNetworkReads = System.Math.Min(3, this.PlayerSettings.NumberOfFailedNetworkReads + 1);
            }
        }

        private void MarkLoadAsFinished()
        {
            // DateLastSynced 0 marks data that was never synced, so the active challenges are
            // recalculated.
            if (this.Stats.DateLastSynced == 0)
            {
                this.Challenges.RecalculateActiveChallenges();
            }

            // Daily allowance: on the first finished load of a later day, for example today's
            // value 20 against a stored 19, the date is stored and the remaining multiplayer games
            // are set back to 5.
            if (Profile.Entitlement.Name == StringId.ViralSku)
            {
                int today = Constants.TodayLocaleSpecific();
                if (today > this.PlayerSettings.DateLastPlayed)
                {
                    this.PlayerSettings.DateLastPlayed = today;
                    this.PlayerSettings.MultiplayerGamesRemaining = 5;
                }
            }

            // A live challenge whose starting value is above the current stat, for example 50
            // against 30 after a reset, gets its starting value recalculated from the profile.
            for (int i = 0; i < this.Challenges.ActiveChallenges.Length; i++)
            {
                if (this.Challenges.ActiveChallenges[i] != null &&
                    !this.Challenges.ActiveChallenges[i].HasBeenCompleted &&
                    this.Challenges.ActiveChallenges[i].StartingStat != StatType.Invalid &&
                    this.Challenges.ActiveChallenges[i].StartingValue > this.Stats.Get(this.Challenges.ActiveChallenges[i].StartingStat))
                {
                    this.Challenges.ActiveChallenges[i].CalculateStartingValue(this.Challenges.ActiveChallenges[i], Profile);
                }
            }

            this.CurrentLoadingState = LoadGameState.Finished;
        }
    }
}
