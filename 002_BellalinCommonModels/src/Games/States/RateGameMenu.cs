/*
 * A GUI screen that answers only two kinds of input. A confirm plays the select sound, asks the
 * platform services to show their rating UI and navigates back. A cancel plays the cancel sound
 * and navigates back. Whether it draws over the screen below, and which foreground it uses, come
 * unchanged from the constructor.
 */
namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// Asks the player to rate the game: Rate opens the platform's rating page, Close (or back)
    /// just leaves. Either way it is shown once, as the title arranges.
    /// </summary>
    public sealed class RateGameMenu : GameStateBase
    {
        private readonly ISoundPlayer soundPlayer;
        private readonly IController hostController;
        private readonly IPlatformServices platformServices;
        private readonly ForegroundType? foregroundType;
        private readonly bool isOverlay;

        public RateGameMenu(ISoundPlayer soundPlayer, IPlayerProfile profile, IController hostController, IPlatformServices platformServices, ForegroundType? foregroundType, bool isOverlay)
            : base(GameStateType.RateGame)
        {
            this.soundPlayer = soundPlayer;
            this.Profile = profile;
            this.hostController = hostController;
            this.platformServices = platformServices;
            this.foregroundType = foregroundType;
            this.isOverlay = isOverlay;
        }

        public IPlayerProfile Profile { get; private set; }

        public override bool IsGui
        {
            get { return true; }
        }

        public override bool IsOverlay
        {
            get { return this.isOverlay; }
        }

        public override bool IsTouch
        {
            // Counts as touch only when a host controller was given and reports touch input. A
            // null controller means not touch.
            get { return this.hostController != null && this.hostController.PlatformInputType == PlatformType.Touch; }
        }

        public override ForegroundType? ForegroundType
        {
            get { return this.foregroundType; }
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            // Once the state is complete it takes no more input and returns false, leaving the
            // input unhandled.
            if (this.IsComplete)
            {
                return false;
            }

            // PuzzleUI0 is an alias of SelectOption, so this mask is that one flag. Matches is
            // true whenever the action carries it, even alongside other flags.
            if (inputType.Matches(ActionType.PuzzleUI0 | ActionType.SelectOption))
            {
                this.soundPlayer.Play(SoundEffect.SelectOption);
                this.platformServices.ShowRatingUI();
                this.NavigateBack();
                return true;
            }

            // MenuUI1 is likewise an alias of CloseMenu, so any back or cancel press lands here.
            if (inputType.Matches(ActionType.MenuUI1 | ActionType.CloseMenu))
            {
                this.soundPlayer.Play(SoundEffect.CancelOption);
                this.NavigateBack();
                return true;
            }

            return false;
        }
    }
}
