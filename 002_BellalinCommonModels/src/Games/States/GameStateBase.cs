namespace Bellalin.Common.Models.Games.States
{
    using System;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// Base of every game state: default presentation, and the navigation requests that the Game
    /// applies after the state's update.
    /// </summary>
    public abstract class GameStateBase : IGameState
    {
        /// <summary>A navigation held back by a delay, run once the time has passed.</summary>
        private Action delayedNavigation;
        private float delayedTime;

        protected GameStateBase(GameStateType gameStateType)
        {
            this.GameStateType = gameStateType;
        }

        /// <summary>Set while a new culture's strings load; states wait for it to clear.</summary>
        public static bool ChangingCulture { get; set; }

        /// <summary>Set while a screenshot is taken, so views can hide their side panels.</summary>
        public static bool TakingScreenshot { get; set; }

        public GameStateType GameStateType { get; private set; }

        public virtual bool IsOverlay
        {
            get { return false; }
        }

        public virtual bool IsAlert
        {
            get { return false; }
        }

        public virtual bool UsesStrip
        {
            get { return false; }
        }

        public virtual bool IsGui
        {
            get { return false; }
        }

        public virtual bool IsTouch
        {
            get { return false; }
        }

        public virtual bool IsStory
        {
            get { return false; }
        }

        public virtual bool BringAvatarToForeground
        {
            get { return false; }
        }

        public bool IsComplete { get; private set; }

        public virtual Music? Music
        {
            get { return null; }
        }

        public virtual BackgroundType? BackgroundType
        {
            get { return null; }
        }

        public virtual ForegroundType? ForegroundType
        {
            get { return null; }
        }

        public virtual AttractModeType AttractModeType
        {
            get { return AttractModeType.None; }
        }

        public virtual TransitionType TransitionType
        {
            get { return TransitionType.CrossFade; }
        }

        public IGameState NextGameState { get; private set; }

        public GameStateChangeType NextChangeType { get; private set; }

        public GameStateType NextPopTarget { get; private set; }

        public bool HasNavigationRequest { get; private set; }

        public void ClearNavigationRequest()
        {
            this.HasNavigationRequest = false;
            this.NextGameState = null;
            this.NextPopTarget = GameStateType.None;
        }

        public void UpdateNavigation(float elapsedTime)
        {
            if (this.delayedNavigation != null)
            {
                this.delayedTime -= elapsedTime;
                if (this.delayedTime <= 0)
                {
                    Action navigation = this.delayedNavigation;
                    this.delayedNavigation = null;
                    navigation();
                }
            }
        }

        public virtual void Enter(IGameState previousGameState)
        {
            this.IsComplete = false;
            this.delayedNavigation = null;
            this.ClearNavigationRequest();
        }

        public virtual void Exit(IGameState nextGameState)
        {
        }

        public virtual void ExitWhenBelowOverlay()
        {
        }

        public virtual void OnUpdate(ref float elapsedTime)
        {
        }

        public virtual void UpdateAfterTransition(ref float elapsedTime)
        {
        }

        public virtual void UpdateWhenBelowOverlay(float elapsedTime)
        {
        }

        public virtual void TransitionStarted()
        {
        }

        public virtual void TransitionFinished()
        {
        }

        public virtual bool OnInput(IController controller, ActionType inputType)
        {
            return false;
        }

        /// <summary>Asks the Game to show the given state.</summary>
        protected void NavigateTo(IGameState gameState, GameStateChangeType changeType)
        {
            this.NextGameState = gameState;
            this.NextChangeType = changeType;
            this.NextPopTarget = GameStateType.None;
            this.HasNavigationRequest = true;
            if (Leaves(changeType, gameState))
            {
                this.IsComplete = true;
            }
        }

        /// <summary>Shows the given state after the delay, in seconds.</summary>
        protected void NavigateTo(IGameState gameState, GameStateChangeType changeType, float delay)
        {
            this.Delay(() => this.NavigateTo(gameState, changeType), delay, Leaves(changeType, gameState));
        }

        /// <summary>Leaves this state, back to the one below it.</summary>
        protected virtual void NavigateBack()
        {
            this.PopTo(GameStateType.None);
        }

        /// <summary>
        /// Leaves this state back to the nearest state of the given type (None: the one below),
        /// after the delay in seconds.
        /// </summary>
        protected void NavigateBack(GameStateType target, float delay = 0.0f)
        {
            this.Delay(() => this.PopTo(target), delay, true);
        }

        /// <summary>Leaves this state and every state above the nearest one of the given type.</summary>
        protected void PopTo(GameStateType target)
        {
            this.NextGameState = null;
            this.NextChangeType = GameStateChangeType.Pop;
            this.NextPopTarget = target;
            this.HasNavigationRequest = true;
            this.IsComplete = true;
        }

        /// <summary>
        /// Carries out a request: a pop goes back to the requested type, anything else creates the
        /// requested state through the versus. A delay holds the request that many seconds, so a
        /// running transition can finish first.
        /// </summary>
        protected void NavigateUsing(GameStateChangeRequest request, IVersus versus, float delay = 0.0f)
        {
            this.Delay(() => this.Navigate(request, versus), delay, request.ChangeType != GameStateChangeType.Alert);
        }

        /// <summary>
        /// Runs the navigation now, or after the delay; a delayed one that leaves this state marks
        /// it complete at once, so it takes no more input meanwhile.
        /// </summary>
        private void Delay(Action navigation, float delay, bool leaves)
        {
            if (delay <= 0)
            {
                navigation();
                return;
            }

            this.delayedNavigation = navigation;
            this.delayedTime = delay;
            if (leaves)
            {
                this.IsComplete = true;
            }
        }

        /// <summary>An alert, or an overlay pushed on top, leaves this state running underneath.</summary>
        private static bool Leaves(GameStateChangeType changeType, IGameState gameState)
        {
            return changeType != GameStateChangeType.Alert && !(changeType == GameStateChangeType.Push && gameState != null && gameState.IsOverlay);
        }

        private void Navigate(GameStateChangeRequest request, IVersus versus)
        {
            if (request.ChangeType == GameStateChangeType.Pop)
            {
                this.PopTo(request.GameStateType);
            }
            else
            {
                this.NavigateTo(versus.CreateGameState(request.GameStateType, request.Controller), request.ChangeType);
            }
        }
    }
}
