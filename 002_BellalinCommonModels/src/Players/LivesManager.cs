/*
 * Tracks a player's lives, regenerating one every ten minutes up to a maximum, and offers
 * time-limited infinite lives and counters that decide which refill buttons are offered. Time is
 * applied lazily: most getters and mutators call Refresh, which reads the UTC clock and credits
 * any lives earned since the last recharge start. Losing a life takes two steps: OnResetUsed
 * starts a short lag, and Update deducts the life once the lag expires. Mutators set a flag that
 * the next Update with a profile turns into a save, and OverwriteProperties and MergeFrom load or
 * combine persisted state.
 */
namespace Bellalin.Common.Models.Players {
    using Bellalin.Common.Models.Achievements;
    using Bellalin.Common.Models.Players.Profiles;
    using System;

    public class LivesManager {
        /// <summary>
        /// Floor for MaxLifeCount: OverwriteProperties and MergeFrom never set it below this.
        /// </summary>
        public const int DefaultMaxLifeCount = 10;

        public const int DefaultWatchAdLifeRefillCount = 3;

        public delegate void OnPurchase(int livesToRefill);

        /// <summary>
        /// The lives each way of getting lives refills, as handed to an OnPurchase
        /// </summary>
        public static class PurchaseType {
            public const int AdWatching = DefaultWatchAdLifeRefillCount;
        }

        /// <summary>
        /// Seconds that Update counts down between OnResetUsed and the actual life deduction.
        /// </summary>
        private const float ResetLagTime = 0.3f;

        /// <summary>
        /// One life is credited for each full interval elapsed since TimeOfLastLifeRechargeStart.
        /// </summary>
        private static readonly TimeSpan LifeReginerationTime = TimeSpan.FromMinutes(10.0);

        private int livesRemaining;

        /// <summary>
        /// Clock reading from the last Refresh. ShowUI and the time-remaining getters compare
        /// against this rather than a fresh UtcNow.
        /// </summary>
        private DateTime nowToUse;

        /// <summary>
        /// ShowUI is true while nowToUse is before this. Only ShowOnScreen can move it later.
        /// </summary>
        private DateTime timeToHideUI;

        /// <summary>
        /// Greater than zero while a reset is waiting to cost a life.
        /// </summary>
        private float secondsUntilResetUse;

        /// <summary>
        /// Set by every change that must persist, and cleared by Update when it saves.
        /// </summary>
        private bool saveNextUpdate;

        /// <summary>
        /// Backing delegate of the OutOfLives event, which the accessors swap atomically.
        /// </summary>
        private EventHandler<EventArgs> outOfLivesHandlers;

        /// <summary>
        /// Starts full with ten lives, no recharge or infinite-lives history (MinValue) and the UI
        /// already hidden.
        /// </summary>
        public LivesManager(bool hasLimitedLives) {
            this.livesRemaining = DefaultMaxLifeCount;
            this.MaxLifeCount = DefaultMaxLifeCount;
            this.TimeOfLastLifeRechargeStart = DateTime.MinValue;
            this.TimeOfInfiniteLivesExpire = DateTime.MinValue;
            this.NumberOfTimesRefilledLives = 0;
            this.NumberOfTimesRanOutOfLives = 0;
            this.NumberOfTimesUserPaidForAnything = 0;
            this.NumberOfTimesUserWatchedAdForLives = 0;
            this.saveNextUpdate = false;
            this.HasLimitedLives = hasLimitedLives;
            this.nowToUse = DateTime.UtcNow;
            this.timeToHideUI = this.nowToUse;
            this.secondsUntilResetUse = 0f;
        }

        public static LivesManager Instance { get; set; }

        public bool HasLimitedLives { get; private set; }

        /// <summary>
        /// Refreshes first, so reading the count can itself add regenerated lives.
        /// </summary>
        public int LivesRemaining {
            get {
                if (this.ForceNoLivesManager) {
                    return this.MaxLifeCount;
                }
                this.Refresh();
                return this.livesRemaining;
            }
        }

        public int NumberOfTimesRefilledLives { get; private set; }

        public int NumberOfTimesRanOutOfLives { get; private set; }

        public int NumberOfTimesUserPaidForAnything { get; private set; }

        public int NumberOfTimesUserWatchedAdForLives { get; private set; }

        public int MaxLifeCount { get; private set; }

        public DateTime TimeOfLastLifeRechargeStart { get; private set; }

        public DateTime TimeOfInfiniteLivesExpire { get; private set; }

        public IEventTracker EventTracker { set; get; }

        public bool ForceNoLivesManager {
            get { return false;  }
        }

        public bool ShowUI {
            get {
                if (this.ForceNoLivesManager) {
                    return false;
                }

                this.Refresh();
                return this.nowToUse < this.timeToHideUI;
            }
        }

        /// <summary>
        /// Zero when lives are full, because Refresh then sets the recharge start to now. Example:
        /// with the start at 12:20 and now at 12:25, this gives 10 minus 5 = 5 minutes.
        /// </summary>
        public TimeSpan TimeUntilNextLiveIsRegenerated {
            get {
                if (this.ForceNoLivesManager) {
                    return TimeSpan.Zero;
                }

                this.Refresh();
                if (this.nowToUse <= this.TimeOfLastLifeRechargeStart) {
                    return TimeSpan.Zero;
                }
                return LifeReginerationTime - (this.nowToUse - this.TimeOfLastLifeRechargeStart);
            }
        }

        /// <summary>
        /// Zero once the expiry has passed or was never set (MinValue).
        /// </summary>
        public TimeSpan TimeUntilInfiniteLivesExpire {
            get {
                if (this.ForceNoLivesManager) {
                    return TimeSpan.Zero;
                }

                this.Refresh();
                if (this.nowToUse >= this.TimeOfInfiniteLivesExpire) {
                    return TimeSpan.Zero;
                }
                return this.TimeOfInfiniteLivesExpire - this.nowToUse;
            }      
        }

        public bool CurrentlyHasInfiniteLives {
            get {
                if (this.ForceNoLivesManager) {
                    return true;
                }

                this.Refresh();
                return this.nowToUse < this.TimeOfInfiniteLivesExpire; 
            }
        }

        /// <summary>
        /// The free refill is offered only until the first refill; after that the paid button is
        /// offered instead.
        /// </summary>
        public bool ShouldGiveUserFreeLivesRefillButton {
            get {
                if (this.ForceNoLivesManager) {
                    return true;
                }

                return this.NumberOfTimesRefilledLives == 0;
            }
        }

        public bool ShouldGiveUserPaidLivesRefillButton {
            get {
                if (this.ForceNoLivesManager) {
                    return false;
                }

                return !this.ShouldGiveUserFreeLivesRefillButton;
            }
        }

        public bool ShouldGiveUserWatchAdButton {
            get {
                if (this.ForceNoLivesManager) {
                    return false;
                }

                // Offered after more than three run-outs when the player has never paid, or has
                // run out more than ten times per payment. Examples: 4 run-outs and 0 payments
                // give true, 22 and 2 give 11 and true, and 20 and 2 give exactly 10 and false.
                // The float cast stops the ratio being truncated, and the zero check runs first so
                // the division never divides by zero.
                return this.NumberOfTimesRanOutOfLives > 3 && (this.NumberOfTimesUserPaidForAnything == 0 || (float)this.NumberOfTimesRanOutOfLives / this.NumberOfTimesUserPaidForAnything > 10);
            }
        }

        /// <summary>
        /// Lock-free accessors: each reads the current delegate, builds the combined or reduced one
        /// and swaps it in with CompareExchange. If another thread replaced the field in between,
        /// it retries, so no subscription change is lost.
        /// </summary>
        public event EventHandler<EventArgs> OutOfLives {
            add {
                var prevHandler = this.outOfLivesHandlers;

                EventHandler<EventArgs> afterHandler;
                do {
                    afterHandler = prevHandler;
                    EventHandler<EventArgs> newHandler = (EventHandler<EventArgs>)Delegate.Combine(afterHandler, value);

                    prevHandler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.outOfLivesHandlers, newHandler, afterHandler);
                }
                while (prevHandler != afterHandler);
            }

            remove {
                var prevHandler = this.outOfLivesHandlers;

                EventHandler<EventArgs> afterHandler;
                do {
                    afterHandler = prevHandler;
                    EventHandler<EventArgs> newHandler = (EventHandler<EventArgs>)Delegate.Remove(afterHandler, value);

                    prevHandler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.outOfLivesHandlers, newHandler, afterHandler);
                }
                while (prevHandler != afterHandler);
            }
        }

        /// <summary>
        /// Infinite-lives time takes precedence over regeneration time, and the result is zero when
        /// neither is running.
        /// </summary>
        public TimeSpan TimeSpanForLivesUI {
            get {
                if (this.ForceNoLivesManager) {
                    return TimeSpan.Zero;
                }

                if (this.TimeUntilInfiniteLivesExpire > TimeSpan.Zero) {
                    return this.TimeUntilInfiniteLivesExpire;
                }
                if (this.TimeUntilNextLiveIsRegenerated > TimeSpan.Zero) {
                    return this.TimeUntilNextLiveIsRegenerated;
                }
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Picks the minutes string when one minute or more remains and the seconds string below
        /// that, so 59 seconds left gives TimeTillNextLifeSeconds. FullOfLife is returned when
        /// nothing is regenerating.
        /// </summary>
        public Resources.StringId LivesUIString {
            get {
                if (this.ForceNoLivesManager) {
                    return Resources.StringId.FullOfLife;
                }

                if (this.TimeUntilNextLiveIsRegenerated > TimeSpan.Zero) {
                    return this.TimeUntilNextLiveIsRegenerated.TotalMinutes >= 1? Resources.StringId.TimeTillNextLifeMinutes : Resources.StringId.TimeTillNextLifeSeconds;
                }
                return Resources.StringId.FullOfLife;
            }
        }

        /// <summary>
        /// Must be called every frame for pending life deductions and saves to happen.
        /// </summary>
        public void Update(IPlayerProfile profile, float deltaTime) {
            // Counts the reset lag down by frame time. On reaching zero, the timer is clamped and
            // one life is deducted.
            if (this.secondsUntilResetUse > 0) {
                this.secondsUntilResetUse -= deltaTime;
                if (this.secondsUntilResetUse <= 0) {
                    this.secondsUntilResetUse = 0;
                    this.OnResetUsedInternal();
                }
            }

            // Without a profile the flag stays set, so the save is retried on a later update.
            if (profile != null && this.saveNextUpdate) {
                this.saveNextUpdate = false;
                this.Refresh();
                // Refresh runs before saving so the stored lives and timestamps are current. The
                // lives are saved with the player settings, and at once: a skipped save would give
                // the lives back on the next start.
                profile.PlayerSettings.HasChanges = true;
                profile.AttemptToSaveGame(null, true);
            }
        }

        /// <summary>
        /// Loads persisted values, then Refresh credits any regeneration earned since the stored
        /// recharge start. MaxLifeCount is floored at DefaultMaxLifeCount, so a stored 8 becomes
        /// 10.
        /// </summary>
        public void OverwriteProperties(int livesCount, DateTime timeOfLastLifeRechargeStart, DateTime timeOfInfiniteLivesExpire, int maxLifeCount, int numberOfTimesRefilledLives, int numberOfTimesRanOutOfLives, int numberOfTimesUserPaidForAnything, int numberOfTimesUserWatchedAdForLives) {
            this.livesRemaining = livesCount;
            this.TimeOfLastLifeRechargeStart = timeOfLastLifeRechargeStart;
            this.TimeOfInfiniteLivesExpire = timeOfInfiniteLivesExpire;
            this.MaxLifeCount = Math.Max(DefaultMaxLifeCount, maxLifeCount);
            this.NumberOfTimesRefilledLives = numberOfTimesRefilledLives;
            this.NumberOfTimesRanOutOfLives = numberOfTimesRanOutOfLives;
            this.NumberOfTimesUserPaidForAnything = numberOfTimesUserPaidForAnything;
            this.NumberOfTimesUserWatchedAdForLives = numberOfTimesUserWatchedAdForLives;
            this.Refresh();
        }

        public void OnPlayerCanceledPurchase(PlayerId playerId, int selectedLevelId) {
            if (this.EventTracker != null) {
                this.EventTracker.OnPlayerCanceledPurchase(playerId, selectedLevelId);
            }
        }

        /// <summary>
        /// Combines two copies of the state conservatively: it takes the fewer lives, the later
        /// recharge start and expiry, and the larger maximum and counters. For example, 4 lives
        /// here and 7 in other keeps 4.
        /// </summary>
        public void MergeFrom(LivesManager other) {
            this.livesRemaining = Math.Min(this.livesRemaining, other.livesRemaining);
            this.TimeOfLastLifeRechargeStart = new DateTime(Math.Max(this.TimeOfLastLifeRechargeStart.Ticks, other.TimeOfLastLifeRechargeStart.Ticks));
            this.TimeOfInfiniteLivesExpire = new DateTime(Math.Max(this.TimeOfInfiniteLivesExpire.Ticks, other.TimeOfInfiniteLivesExpire.Ticks));
            this.MaxLifeCount = Math.Max(DefaultMaxLifeCount, Math.Max(this.MaxLifeCount, other.MaxLifeCount));
            this.NumberOfTimesRefilledLives = Math.Max(this.NumberOfTimesRefilledLives, other.NumberOfTimesRefilledLives);
            this.NumberOfTimesRanOutOfLives = Math.Max(this.NumberOfTimesRanOutOfLives, other.NumberOfTimesRanOutOfLives);
            this.NumberOfTimesUserPaidForAnything = Math.Max(this.NumberOfTimesUserPaidForAnything, other.NumberOfTimesUserPaidForAnything);
            this.NumberOfTimesUserWatchedAdForLives = Math.Max(this.NumberOfTimesUserWatchedAdForLives, other.NumberOfTimesUserWatchedAdForLives);
            this.Refresh();
        }

        /// <summary>
        /// Requires a non-null profile. Levels that are multiples of 100 below 1200 give false, and
        /// other levels give true only while not cleared. Examples: level 300 gives false, and an
        /// uncleared level 345 or 1200 gives true.
        /// </summary>
        public bool ShouldCallOnResetUsed(IPlayerProfile profile) {
            // Typically, the user should be allowed to "retry" a level they've already cleared without
            // losing a life. However, the boss battle levels (every 100th level) must not be exempted
            // from this rule (since they're typically more difficult than the levels most people will
            // switch to)
            return (profile.SelectedLevelId % 100 != 0 || profile.SelectedLevelId >= 1200) 
                && !profile.GetLevelStatus(profile.SelectedLevelId).IsCleared();
        }

        /// <summary>
        /// Does not deduct the life itself; it arms the lag timer that Update turns into
        /// OnResetUsedInternal. A second call before the lag runs out restarts the timer rather
        /// than queuing a second deduction. Out of lives is tracked when one life remains, because
        /// that is the life the pending deduction removes.
        /// </summary>
        public void OnResetUsed(PlayerId playerId, int levelId) {
            if (this.ForceNoLivesManager) {
                return;
            }

            this.secondsUntilResetUse = ResetLagTime;
            this.ShowOnScreen(TimeSpan.FromSeconds(5));

            if (this.EventTracker != null) {
                this.EventTracker.OnResetUsed(playerId, levelId);
                if (this.livesRemaining == 1) {
                    this.EventTracker.OnPlayerOutOfLives(playerId, levelId);
                }
            }

            this.saveNextUpdate = true;
        }

        /// <summary>
        /// Refresh replaces the recharge start set here with its own clock reading, because lives
        /// now equal the maximum. Tracking is skipped for PlayerId.Empty.
        /// </summary>
        public void RestoreAllLives(PlayerId playerId, int levelId, bool isPaid) {
            this.livesRemaining = this.MaxLifeCount;
            this.TimeOfLastLifeRechargeStart = DateTime.UtcNow;
            this.NumberOfTimesRefilledLives += 1;
            this.Refresh();

            if (this.EventTracker != null && playerId != PlayerId.Empty) {
                if (isPaid) {
                    this.EventTracker.OnPlayerPurchasedLives(playerId, levelId);
                }
                else {
                    this.EventTracker.OnPlayerGivenLives(playerId, levelId);
                }
            }

            this.saveNextUpdate = true;
        }

        /// <summary>
        /// Adds lives capped at the maximum: 8 plus 3 with a maximum of 10 gives 10.
        /// </summary>
        public void OnUserWatchedAdForLives(int livesToRefill, PlayerId playerId, int levelId) {
            this.livesRemaining = Math.Min(this.MaxLifeCount, this.livesRemaining + livesToRefill);

            this.NumberOfTimesUserWatchedAdForLives += 1;
            this.Refresh();

            if (this.EventTracker != null) {
                this.EventTracker.OnPlayerWatchedAd(playerId, levelId);
            }

            this.saveNextUpdate = true;
        }

        /// <summary>
        /// Only counts payments, which ShouldGiveUserWatchAdButton uses.
        /// </summary>
        public void OnUserPaidForSomething() {
            this.NumberOfTimesUserPaidForAnything += 1;
            this.saveNextUpdate = true;
        }

        /// <summary>
        /// Extends from whichever is later, now or the current expiry: with 5 hours left the new
        /// expiry is 29 hours away, otherwise 24. The first Refresh updates nowToUse before it is
        /// read, and the second fills lives to the maximum.
        /// </summary>
        public void OnUserPurchasedInfiniteLivesFor24Hours() {
            this.Refresh();
            this.TimeOfInfiniteLivesExpire = new DateTime(Math.Max(this.nowToUse.Ticks, this.TimeOfInfiniteLivesExpire.Ticks)) + TimeSpan.FromHours(24);

            this.Refresh();
            this.saveNextUpdate = true;
        }

        /// <summary>
        /// Refresh runs first so pending regeneration is credited against the old maximum. Then the
        /// cap and the current count both rise by one, so 10 of 10 becomes 11 of 11.
        /// </summary>
        public void OnUserPaidForPermanentExtraLife() {
            this.Refresh();
            this.MaxLifeCount += 1;
            this.livesRemaining++;
            this.Refresh();
            this.saveNextUpdate = true;
        }

        /// <summary>
        /// Only lengthens the display; a request shorter than the time already left is ignored.
        /// </summary>
        public void ShowOnScreen(TimeSpan timeUntilItGoesAwayAgain) {
            if (this.ForceNoLivesManager) {
                return;
            }

            this.Refresh();
            DateTime newHideTime = this.nowToUse + timeUntilItGoesAwayAgain;
            if (newHideTime > this.timeToHideUI) {
                this.timeToHideUI = newHideTime;
            }
        }

        /// <summary>
        /// Hides the UI at once, and ShowUI stays false until ShowOnScreen is called again.
        /// </summary>
        public void HideFromScreenIndefinitely() {
            this.Refresh();
            this.timeToHideUI = this.nowToUse;
        }

        /// <summary>
        /// No life is taken while infinite lives are active or when none remain. Reaching zero
        /// counts a run-out and raises OutOfLives synchronously.
        /// </summary>
        private void OnResetUsedInternal() {
            if (this.ForceNoLivesManager) {
                return;
            }

            this.Refresh();
            if (this.livesRemaining > 0 && !this.CurrentlyHasInfiniteLives) {
                this.livesRemaining--;

                this.ShowOnScreen(TimeSpan.FromSeconds(5));

                if (this.livesRemaining <= 0) {
                    this.livesRemaining = 0;
                    this.NumberOfTimesRanOutOfLives += 1;
                    if (this.outOfLivesHandlers != null) {
                        this.outOfLivesHandlers(this, EventArgs.Empty);
                    }
                }

                this.saveNextUpdate = true;
            }
        }

        /// <summary>
        /// Credits one life per full interval since the recharge start and advances the start by
        /// exactly one interval each time, so leftover time carries over. Example: with a maximum
        /// of 10, 7 lives, a start of 12:00 and now at 12:25, lives become 8 with the start at
        /// 12:10, then 9 with the start at 12:20, and the remaining 5 minutes stop the loop. Active
        /// infinite lives pin the count to the maximum instead.
        /// </summary>
        private void Refresh() {
            if (this.ForceNoLivesManager) {
                return;
            }

            this.nowToUse = DateTime.UtcNow;
            if (this.TimeOfInfiniteLivesExpire > this.nowToUse) {
                this.livesRemaining = this.MaxLifeCount;
            }
            else {
                bool didRechargeLife;
                do {
                    didRechargeLife = false;
                    if (this.livesRemaining < this.MaxLifeCount) {
                        TimeSpan timeSinceRecharge = this.nowToUse - this.TimeOfLastLifeRechargeStart;
                        if (timeSinceRecharge >= LifeReginerationTime) {
                            this.livesRemaining++;
                            this.TimeOfLastLifeRechargeStart += LifeReginerationTime;
                            didRechargeLife = true;
                        }
                    }
                }
                while (didRechargeLife);
            }

            // While lives are full, the recharge start follows the clock. The countdown after a
            // loss therefore begins at the last Refresh, which OnResetUsedInternal runs just
            // before deducting.
            if (this.livesRemaining == this.MaxLifeCount) {
                this.TimeOfLastLifeRechargeStart = this.nowToUse;
            }
        }
    }
}
