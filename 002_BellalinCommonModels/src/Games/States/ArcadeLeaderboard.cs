/*
 * A menu state that shows a mode's scoreboard. When it is entered it asks the scoreboard to fetch
 * its scores. If the scoreboard is also a lobby slot, it receives every frame's update and every
 * input this state does not take. The back actions are taken first: they play the cancel sound and
 * return to the state below.
 */
namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Lobby;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Sounds;
    using Bellalin.Common.Models.Stats;

    /// <summary>
    /// The mode's leaderboard opened from the arcade results. The scoreboard takes the browsing
    /// input; back returns to the results.
    /// </summary>
    public sealed class ArcadeLeaderboard : GameStateBase
    {
        private readonly IVersus versus;
        private readonly IController hostController;
        private readonly ISoundPlayer soundPlayer;

        public ArcadeLeaderboard(IVersus versus, IPlayerProfile profile, IController hostController, IScoreboard scoreboard, ISoundPlayer soundPlayer)
            : base(GameStateType.ArcadeLeaderboard)
        {
            this.versus = versus;
            this.Profile = profile;
            this.hostController = hostController;
            this.Scoreboard = scoreboard;
            this.soundPlayer = soundPlayer;
        }

        public IPlayerProfile Profile { get; private set; }

        /// <summary>The scores shown; null when the platform offers no leaderboards.</summary>
        public IScoreboard Scoreboard { get; private set; }

        public override bool IsGui
        {
            get { return true; }
        }

        public override bool IsTouch
        {
            // False when there is no host controller, so a missing controller never counts as
            // touch.
            get { return this.hostController != null && this.hostController.PlatformInputType == PlatformType.Touch; }
        }

        public override ForegroundType? ForegroundType
        {
            // Read from versus on every access, so the foreground follows any change made while
            // the leaderboard is open.
            get { return this.versus.CurrentForeground; }
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);
            // With no leaderboards on the platform the scoreboard is null, and nothing is fetched.
            if (this.Scoreboard != null)
            {
                this.Scoreboard.FetchScores();
            }
        }

        public override void OnUpdate(ref float elapsedTime)
        {
            // The scoreboard is a lobby slot, which watches for the scores to arrive.
            var slot = this.Scoreboard as ILobbySlot;
            if (slot != null)
            {
                slot.Update(elapsedTime);
            }
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            // Once the state has completed, input is left unhandled, so a second press cannot
            // navigate again.
            if (this.IsComplete)
            {
                return false;
            }

            // These actions are handled here and never reach the scoreboard, so it cannot use them
            // for browsing.
            if (inputType.Matches(ActionType.CloseMenu | ActionType.ChangeHandicap))
            {
                this.soundPlayer.Play(SoundEffect.CancelOption);
                this.NavigateBack();
                return true;
            }

            var slot = this.Scoreboard as ILobbySlot;
            // Returns false when the scoreboard is null or not a lobby slot, which leaves the
            // input unhandled.
            return slot != null && slot.OnInput(inputType);
        }
    }
}
