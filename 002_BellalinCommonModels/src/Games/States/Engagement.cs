/*
 * Runs the engagement screen that waits before the title screen. It moves on once the puzzle
 * factory is ready, no culture change is in progress and a primary profile is signed in. Enter
 * resets the versus match and avatar display and computes the initial loading and IsSigningIn
 * values. OnUpdate clears loading when ready, then either pushes the title state or holds elapsed
 * time at zero and recomputes IsSigningIn. OnInput can open the platform sign-in UI, but its
 * callback is empty, so a finished sign-in is only noticed when OnUpdate polls PrimaryProfile.
 */
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Games.States
{
    public class Engagement : GameStateBase
    {
        private readonly IPlatformOverlay platformOverlay;
        private readonly IPlayerProfileManager profileManager;
        private readonly ISettings settings;
        private readonly IGameState title;
        private readonly IPuzzleModeFactory puzzleModeFactory;
        private readonly IVersus versus;
        /// <summary>
        /// True while puzzles aren't ready or the culture is changing; each Enter sets it afresh
        /// and only OnUpdate clears it.
        /// </summary>
        private bool loading;

        public PlatformType PlatformInputType
        {
            get; private set;
        }

        public PlatformServicesType PlatformSystemType
        {
            get; private set;
        }

        public Engagement(IVersus versus, IPlatformOverlay platformOverlay, IPlayerProfileManager profileManager,
            IPuzzleModeFactory puzzleModeFactory, ISettings settings, IGameState title)
            : base(GameStateType.Engagement)
        {
            this.platformOverlay = platformOverlay;
            this.profileManager = profileManager;
            this.puzzleModeFactory = puzzleModeFactory;
            this.settings = settings;
            this.title = title;
            this.versus = versus;
            // Captured once at construction, so later changes to the settings are not reflected
            // here.
            this.PlatformInputType = this.settings.GameServiceSettings.PlatformType;
            this.PlatformSystemType = this.settings.GameServiceSettings.PlatformServicesType;
        }

        public bool IsSigningIn
        {
            get; private set;
        }

        public bool ShowPressAUI
        {
            get
            {
                return this.settings.GameServiceSettings.ShowPressAUIOnEngagementScreen;
            }
        }

        public override Music? Music
        {
            get
            {
                return Sounds.Music.Title;
            }
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);

            // The injected versus may be null; its offset and match are reset only when it is
            // present.
            if (this.versus != null)
            {
                this.versus.XOffset = 0;
                this.versus.ClearMatch();
            }

            // say we are loading until puzzles are ready
            this.loading = !this.puzzleModeFactory.IsReady || ChangingCulture;

            // determine if we are already signing in as we show either based on this status
            this.IsSigningIn = (this.profileManager.PrimaryProfile != null) || (this.platformOverlay != null && this.platformOverlay.IsUserSigningIn) ||
                this.loading;

            Versus.HideAvatars();
            Versus.CanShowFireworks = false;
        }

        public override void Exit(IGameState nextGameState)
        {
            base.Exit(nextGameState);
        }

        public override void OnUpdate(ref float elapsedTime)
        {
            // check if we are done loading and ready to show the title
            if (this.loading && this.puzzleModeFactory.IsReady && !ChangingCulture)
            {
                // Both conditions must hold in the same frame before loading is cleared.
                this.loading = false;
            }

            // if we are full logged in and not loading we'll move on, but don't mark complete yet
            if (this.profileManager.PrimaryProfile != null && !this.loading)
            {
                // The flag on Title is set before the navigation is requested.
                Title.IsFirstRun = true;
                this.NavigateTo(this.title, GameStateChangeType.Push);
            }
            else
            {
                // determine if we are still or already signing in as we show either based on this status
                elapsedTime = 0;
                // elapsedTime is zeroed through the ref so callers see no time pass while waiting.
                // For example, a signed-in profile with loading still true gives IsSigningIn true
                // and keeps the screen here.
                this.IsSigningIn = (this.profileManager.PrimaryProfile != null) || (this.platformOverlay != null && this.platformOverlay.IsUserSigningIn) ||
                    this.loading;
            }
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            // Acts only when no profile exists, an overlay is present, no sign-in is already under
            // way and the state is not complete.
            if (this.profileManager.PrimaryProfile == null && this.platformOverlay != null && !this.platformOverlay.IsUserSigningIn && !this.IsComplete)
            {
                if (this.settings.GameServiceSettings.ShowPressAUIOnEngagementScreen && inputType.Matches(ActionType.SelectOption))
                {
                    this.platformOverlay.ShowSignInUX(controller, this.profileManager.PrimaryProfile, false, this.OnSignInComplete);
                }
            }
            // Input is never reported as handled, whichever branch ran.
            return false;
        }

        /// <summary>
        /// Intentionally inert: the signed-in profile is picked up by OnUpdate on a later frame.
        /// </summary>
        private void OnSignInComplete(IController controller, IPlayerProfile profile)
        {
        }
    }
}
