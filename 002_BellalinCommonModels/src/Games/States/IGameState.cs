namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// One screen of the game. The Game enters, updates and exits it, hands it input, and applies
    /// the navigation it asks for.
    /// </summary>
    public interface IGameState
    {
        GameStateType GameStateType { get; }

        /// <summary>Shown above the state below it, which keeps updating underneath.</summary>
        bool IsOverlay { get; }

        /// <summary>Shown in the alert slot, above every other state.</summary>
        bool IsAlert { get; }

        /// <summary>Shown in the popup strip.</summary>
        bool UsesStrip { get; }

        bool IsGui { get; }

        bool IsTouch { get; }

        bool IsStory { get; }

        bool BringAvatarToForeground { get; }

        /// <summary>True once the state has asked to leave; it takes no more input.</summary>
        bool IsComplete { get; }

        Music? Music { get; }

        BackgroundType? BackgroundType { get; }

        ForegroundType? ForegroundType { get; }

        AttractModeType AttractModeType { get; }

        TransitionType TransitionType { get; }

        /// <summary>The state this one asked to go to, or null for a plain pop.</summary>
        IGameState NextGameState { get; }

        GameStateChangeType NextChangeType { get; }

        /// <summary>The type a pop goes back to; None pops this state only.</summary>
        GameStateType NextPopTarget { get; }

        /// <summary>True while a navigation request waits for the Game.</summary>
        bool HasNavigationRequest { get; }

        void ClearNavigationRequest();

        /// <summary>Counts down a delayed NavigateUsing; runs every frame the state is active.</summary>
        void UpdateNavigation(float elapsedTime);

        void Enter(IGameState previousGameState);

        void Exit(IGameState nextGameState);

        void ExitWhenBelowOverlay();

        void OnUpdate(ref float elapsedTime);

        void UpdateAfterTransition(ref float elapsedTime);

        void UpdateWhenBelowOverlay(float elapsedTime);

        void TransitionStarted();

        void TransitionFinished();

        bool OnInput(IController controller, ActionType inputType);
    }
}
