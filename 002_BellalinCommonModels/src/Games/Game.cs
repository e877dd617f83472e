namespace Bellalin.Common.Models.Games
{
    using System;
    using System.Collections.Generic;
    using Bellalin.Common.Models.Games.States;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Network.Presence;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Sessions;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;
    using Bellalin.Common.Models.Stats;

    /// <summary>
    /// Runs the game states. The main states form a stack (an overlay state sits on top of the
    /// main state it covers); one alert at a time is shown above the stack. Each frame the Game
    /// updates input, the session and presence and the states (the versus view updates the
    /// versus), hands input to the front state and applies the navigation the states ask for.
    /// The scoreboard, platform and sound services are reached through the states and views.
    /// </summary>
    public sealed class Game
    {
        /// <summary>How long a new main state's transition runs.</summary>
        private const float TransitionTime = 1.0f;

        private readonly IPlayerProfileManager profileManager;
        private readonly IInputManager inputManager;
        private readonly IVersus versus;
        private readonly ISessionManager sessionManager;
        private readonly PresenceManager presenceManager;

        /// <summary>Bottom to top. States that were exited when covered are in exitedStates.</summary>
        private readonly List<IGameState> stack = new List<IGameState>();
        private readonly HashSet<IGameState> exitedStates = new HashSet<IGameState>();
        private readonly Queue<IGameState> pendingAlerts = new Queue<IGameState>();

        /// <summary>Replacements that wait until the alert in front has closed.</summary>
        private readonly List<IGameState> queuedAfterFront = new List<IGameState>();

        private IGameState alertState;
        private IGameState transitioningState;
        private BackgroundType? mainBackground;
        private float transitionTimer;
        private float idleTime;
        private BackgroundType currentBackground = BackgroundType.Default;

        public Game(
            IPlayerProfileManager profileManager,
            IGameState overlay,
            IGameState alert,
            IGameState root,
            IInputManager inputManager,
            IVersus versus,
            ISettings settings,
            ISessionManager sessionManager,
            IScoreboardService scoreboardService,
            PresenceManager presenceManager,
            IPlatformServices platformServices,
            ISoundPlayer soundPlayer)
        {
            this.profileManager = profileManager;
            this.inputManager = inputManager;
            this.versus = versus;
            this.sessionManager = sessionManager;
            this.presenceManager = presenceManager;
            Game.Settings = settings;
            Game.LastUpsellReason = TrialExpired.UpsellReason.Count;

            // Each starting state goes where its own flags put it: an alert to the alert slot,
            // anything else onto the stack, root first. The same state given twice is placed once.
            foreach (IGameState state in new IGameState[] { root, alert, overlay })
            {
                if (state == null || state == this.alertState || this.stack.Contains(state))
                {
                    continue;
                }

                if (state.IsAlert)
                {
                    this.pendingAlerts.Enqueue(state);
                    this.ProcessAlerts();
                }
                else
                {
                    IGameState below = this.Top;
                    if (below != null && !state.IsOverlay)
                    {
                        below.Exit(state);
                        this.exitedStates.Add(below);
                    }

                    this.stack.Add(state);
                    state.Enter(below);
                }
            }

            this.inputManager.InputDetected += this.OnInputDetected;
        }

        /// <summary>The settings of the running game, for code that has no other way to them.</summary>
        public static ISettings Settings { get; private set; }

        /// <summary>Set while the music plays faster, near the end of a round.</summary>
        public static bool ShouldSpeedUpMusic { get; set; }

        /// <summary>Set when an unlock screen was queued, so its resources can load early.</summary>
        public static bool PreloadUnlockPending { get; set; }

        /// <summary>Why the last upsell was shown; Count when none was.</summary>
        public static TrialExpired.UpsellReason LastUpsellReason { get; set; }

        public IPlayerProfileManager ProfileManager
        {
            get { return this.profileManager; }
        }

        /// <summary>The avatar of the game being played, or of the primary profile.</summary>
        public AvatarType CurrentAvatar
        {
            get { return this.versus.CurrentAvatar; }
        }

        /// <summary>The topmost state that is not an overlay.</summary>
        public IGameState CurrentMainState
        {
            get
            {
                for (int i = this.stack.Count - 1; i >= 0; i--)
                {
                    if (!this.stack[i].IsOverlay)
                    {
                        return this.stack[i];
                    }
                }

                return null;
            }
        }

        /// <summary>The overlay on top of the stack, or null.</summary>
        public IGameState CurrentOverlayState
        {
            get
            {
                IGameState top = this.Top;
                return top != null && top.IsOverlay ? top : null;
            }
        }

        public IGameState CurrentAlertState
        {
            get { return this.alertState; }
        }

        /// <summary>The screen being played: the current main state.</summary>
        public IGameState CurrentState
        {
            get { return this.CurrentMainState; }
        }

        /// <summary>1 while a main state's transition runs, else 0.</summary>
        public int ActiveTransitionCount
        {
            get { return this.transitioningState != null ? 1 : 0; }
        }

        /// <summary>
        /// The main state's own background, else the match's, else the last one shown.
        /// </summary>
        public BackgroundType CurrentBackground
        {
            get
            {
                BackgroundType? background = null;
                IGameState main = this.CurrentMainState;
                if (main != null)
                {
                    background = main.BackgroundType;
                }

                if (!background.HasValue)
                {
                    background = this.versus.CurrentBackground;
                }

                if (background.HasValue)
                {
                    this.currentBackground = background.Value;
                }

                return this.currentBackground;
            }
        }

        /// <summary>
        /// The music of the main state; null leaves it to the background. Overlays and alerts keep
        /// the music of the state they cover.
        /// </summary>
        public Music? CurrentMusic
        {
            get
            {
                IGameState main = this.CurrentMainState;
                return main != null ? main.Music : null;
            }
        }

        /// <summary>
        /// The ambience track to play under the music. No state names one (the background's track
        /// already plays as music when a state names none), so there is none.
        /// </summary>
        public Music? CurrentAmbience
        {
            get { return null; }
        }

        private IGameState Top
        {
            get { return this.stack.Count > 0 ? this.stack[this.stack.Count - 1] : null; }
        }

        public void Update(float elapsedTime)
        {
            this.inputManager.Update(elapsedTime);
            this.sessionManager.Update(elapsedTime);
            this.presenceManager.Update(elapsedTime);

            // The primary player's lives are the ones shown and counted: a reset's life is taken
            // once its lag is over, and each change is saved.
            IPlayerProfile primary = this.profileManager.PrimaryProfile;
            if (primary != null)
            {
                LivesManager.Instance = primary.LivesManager;
                primary.LivesManager.Update(primary, elapsedTime);
            }

            float stateTime = elapsedTime;

            // States covered by an overlay keep their background work going.
            IGameState top = this.Top;
            for (int i = 0; i < this.stack.Count - 1; i++)
            {
                if (this.stack[i + 1].IsOverlay && !this.exitedStates.Contains(this.stack[i]))
                {
                    this.stack[i].UpdateWhenBelowOverlay(elapsedTime);
                }
            }

            if (top != null)
            {
                UpdateState(top, ref stateTime);
            }

            if (this.alertState != null)
            {
                float alertTime = elapsedTime;
                UpdateState(this.alertState, ref alertTime);
            }

            if (this.transitioningState != null)
            {
                this.transitionTimer -= elapsedTime;
                if (this.transitionTimer <= 0)
                {
                    IGameState finished = this.transitioningState;
                    this.transitioningState = null;
                    finished.TransitionFinished();
                }
            }

            this.ApplyNavigation();
            // The main state may ask for another background of its own (the map changing worlds).
            this.OnMainChanged(this.CurrentMainState);
            this.ProcessAlerts();

            this.UpdateAttractMode(stateTime);
        }

        /// <summary>
        /// Shows the next waiting alert when the alert slot is free, and runs the replacements
        /// that waited for the alert in front to close.
        /// </summary>
        public void ProcessAlerts()
        {
            if (this.alertState == null && this.pendingAlerts.Count > 0)
            {
                this.alertState = this.pendingAlerts.Dequeue();
                this.alertState.Enter(this.CurrentMainState);
            }

            if (this.alertState == null && this.queuedAfterFront.Count > 0)
            {
                IGameState next = this.queuedAfterFront[0];
                this.queuedAfterFront.RemoveAt(0);
                this.Replace(this.Top, next);
            }
        }

        /// <summary>Leaves the front state at once: the alert if one is shown, else the top state.</summary>
        public void ForceNavigateBack()
        {
            if (this.alertState != null)
            {
                this.CloseAlert();
            }
            else if (this.stack.Count > 1)
            {
                this.Pop(this.Top, GameStateType.None);
            }
        }

        /// <summary>
        /// A state runs its update until it asks to leave; while a delayed navigation is pending it
        /// gets the after-transition update instead.
        /// </summary>
        private static void UpdateState(IGameState state, ref float elapsedTime)
        {
            state.UpdateNavigation(elapsedTime);
            if (state.IsComplete)
            {
                state.UpdateAfterTransition(ref elapsedTime);
            }
            else
            {
                state.OnUpdate(ref elapsedTime);
            }
        }

        private void OnInputDetected(object sender, InputEventArgs e)
        {
            if (e.IsHandled)
            {
                return;
            }

            this.idleTime = 0;

            IGameState front = this.alertState ?? this.Top;
            if (front != null && !front.IsComplete && front.OnInput(e.Controller, e.InputType))
            {
                e.IsHandled = true;
            }
        }

        /// <summary>
        /// After the idle time set in the attract settings, a state with a Freeplay attract mode
        /// starts the attract matches and one with a Title attract mode goes back to the title.
        /// An overlay (e.g. the options over a paused match) never does: the match under it stays.
        /// </summary>
        private void UpdateAttractMode(float elapsedTime)
        {
            IGameState top = this.Top;
            if (top == null || top.IsOverlay || this.alertState != null || top.AttractModeType == AttractModeType.None || Game.Settings.AttractSettings == null)
            {
                this.idleTime = 0;
                return;
            }

            this.idleTime += elapsedTime;
            if (this.idleTime < Game.Settings.AttractSettings.StartTime)
            {
                return;
            }

            this.idleTime = 0;
            if (top.AttractModeType == AttractModeType.Freeplay)
            {
                this.Push(top, new Attracting(this.versus, Game.Settings));
            }
            else
            {
                this.Pop(top, GameStateType.Title);
            }
        }

        private void ApplyNavigation()
        {
            if (this.alertState != null && this.alertState.HasNavigationRequest)
            {
                this.ApplyFromAlert();
            }

            for (int i = this.stack.Count - 1; i >= 0; i--)
            {
                if (i >= this.stack.Count)
                {
                    continue;
                }

                IGameState state = this.stack[i];
                if (!state.HasNavigationRequest)
                {
                    continue;
                }

                // Only the top state and the states working under an overlay may navigate.
                bool mayNavigate = i == this.stack.Count - 1 || (this.stack[i + 1].IsOverlay && !this.exitedStates.Contains(state));
                IGameState next = state.NextGameState;
                GameStateChangeType changeType = state.NextChangeType;
                GameStateType popTarget = state.NextPopTarget;
                state.ClearNavigationRequest();
                if (mayNavigate)
                {
                    this.Apply(state, next, changeType, popTarget);
                }
            }
        }

        private void ApplyFromAlert()
        {
            IGameState alert = this.alertState;
            IGameState next = alert.NextGameState;
            GameStateChangeType changeType = alert.NextChangeType;
            GameStateType popTarget = alert.NextPopTarget;
            alert.ClearNavigationRequest();

            if (changeType == GameStateChangeType.Alert)
            {
                this.pendingAlerts.Enqueue(next);
                return;
            }

            this.CloseAlert();

            // A pop with a target, or any other change, acts on the stack below the alert.
            if (changeType != GameStateChangeType.Pop || popTarget != GameStateType.None)
            {
                IGameState top = this.Top;
                if (top != null)
                {
                    this.Apply(top, next, changeType, popTarget);
                }
            }
        }

        private void CloseAlert()
        {
            IGameState alert = this.alertState;
            this.alertState = null;
            alert.Exit(this.CurrentMainState ?? alert);
        }

        private void Apply(IGameState state, IGameState next, GameStateChangeType changeType, GameStateType popTarget)
        {
            switch (changeType)
            {
                case GameStateChangeType.Alert:
                    this.pendingAlerts.Enqueue(next);
                    break;
                case GameStateChangeType.Push:
                    this.Push(state, next);
                    break;
                case GameStateChangeType.Pop:
                    this.Pop(state, popTarget);
                    break;
                case GameStateChangeType.Replace:
                    this.Replace(state, next);
                    break;
                case GameStateChangeType.ReplaceNonOverlay:
                    this.ReplaceNonOverlay(state, next);
                    break;
                case GameStateChangeType.NavigateTo:
                    this.ClearTo(next);
                    break;
                case GameStateChangeType.QueueAfterFront:
                    if (this.alertState != null)
                    {
                        this.queuedAfterFront.Add(next);
                    }
                    else
                    {
                        this.Replace(state, next);
                    }

                    break;
            }
        }

        private void Push(IGameState from, IGameState next)
        {
            IGameState oldMain = this.CurrentMainState;

            // Pushing a state that is already on the stack goes back down to it.
            int existing = this.stack.IndexOf(next);
            if (existing >= 0)
            {
                this.PopAbove(existing, from);
                this.OnMainChanged(oldMain);
                return;
            }

            IGameState top = this.Top;
            if (top != null && !next.IsOverlay)
            {
                top.Exit(next);
                this.exitedStates.Add(top);
            }

            this.stack.Add(next);
            next.Enter(top ?? from);
            this.OnMainChanged(oldMain);
        }

        private void Pop(IGameState from, GameStateType target)
        {
            IGameState oldMain = this.CurrentMainState;
            int index = this.stack.IndexOf(from);
            if (index < 0)
            {
                return;
            }

            // The state itself goes; a target keeps going down until a state of that type is on
            // top. A target that is not on the stack goes down to the first state.
            int keep = index - 1;
            if (target != GameStateType.None)
            {
                keep = Math.Min(0, index - 1);
                for (int i = index - 1; i >= 0; i--)
                {
                    if (this.stack[i].GameStateType == target)
                    {
                        keep = i;
                        break;
                    }
                }
            }

            if (keep < 0)
            {
                // Nothing below the root: it is entered again in place.
                from.Exit(from);
                from.Enter(from);
                return;
            }

            this.PopAbove(keep, from);
            this.OnMainChanged(oldMain);
        }

        /// <summary>Removes every state above the given index and re-enters the one there.</summary>
        private void PopAbove(int index, IGameState leaving)
        {
            IGameState newTop = this.stack[index];
            for (int i = this.stack.Count - 1; i > index; i--)
            {
                IGameState removed = this.stack[i];
                this.stack.RemoveAt(i);
                if (!this.exitedStates.Remove(removed))
                {
                    removed.Exit(newTop);
                }
            }

            if (this.exitedStates.Remove(newTop))
            {
                newTop.Enter(leaving);
            }
        }

        private void Replace(IGameState state, IGameState next)
        {
            IGameState oldMain = this.CurrentMainState;
            int index = state != null ? this.stack.IndexOf(state) : -1;
            if (index < 0)
            {
                this.Push(this.Top ?? next, next);
                return;
            }

            bool belowOverlay = index < this.stack.Count - 1 && this.stack[index + 1].IsOverlay;
            if (this.exitedStates.Remove(state))
            {
                // Already exited when covered.
            }
            else if (belowOverlay)
            {
                state.ExitWhenBelowOverlay();
            }
            else
            {
                state.Exit(next);
            }

            // A full state taking an overlay's place covers the state below, which is exited.
            if (state.IsOverlay && !next.IsOverlay && index > 0 && this.exitedStates.Add(this.stack[index - 1]))
            {
                this.stack[index - 1].Exit(next);
            }

            this.stack[index] = next;
            next.Enter(state);
            this.OnMainChanged(oldMain);
        }

        /// <summary>
        /// The overlays above the main state close, and the main state gives way to next (or is
        /// gone back to, when next is the main state itself). A screen of next's type further
        /// down (the map a level was started from) is gone back to instead of stacking a second.
        /// </summary>
        private void ReplaceNonOverlay(IGameState state, IGameState next)
        {
            IGameState main = this.CurrentMainState;
            int index = main != null ? this.stack.IndexOf(main) : -1;
            int earlier = index > 0 ? this.stack.FindLastIndex(index - 1, s => s.GameStateType == next.GameStateType) : -1;
            if (earlier >= 0)
            {
                this.PopAbove(earlier, state);
                this.OnMainChanged(main);
                return;
            }

            if (index >= 0 && index < this.stack.Count - 1)
            {
                this.PopAbove(index, state);
                if (next == main)
                {
                    return;
                }
            }

            this.Replace(main ?? state, next);
        }

        private void ClearTo(IGameState next)
        {
            IGameState oldMain = this.CurrentMainState;
            IGameState top = this.Top;
            for (int i = this.stack.Count - 1; i >= 0; i--)
            {
                IGameState removed = this.stack[i];
                if (!this.exitedStates.Remove(removed))
                {
                    removed.Exit(next);
                }
            }

            this.stack.Clear();
            this.stack.Add(next);
            next.Enter(top);
            this.OnMainChanged(oldMain);
        }

        /// <summary>
        /// Starts the transition when the main state changed, or when the same main state asks
        /// for another background of its own (the map moving to another world).
        /// </summary>
        private void OnMainChanged(IGameState oldMain)
        {
            IGameState newMain = this.CurrentMainState;
            BackgroundType? background = newMain == null ? null : newMain.BackgroundType;
            bool backgroundChanged = newMain == oldMain && background.HasValue && this.mainBackground.HasValue && background != this.mainBackground;
            this.mainBackground = background;
            if ((newMain == oldMain && !backgroundChanged) || newMain == null)
            {
                return;
            }

            if (this.transitioningState != null)
            {
                this.transitioningState.TransitionFinished();
            }

            this.transitioningState = newMain;
            this.transitionTimer = TransitionTime;
            newMain.TransitionStarted();
            this.idleTime = 0;
        }
    }
}
