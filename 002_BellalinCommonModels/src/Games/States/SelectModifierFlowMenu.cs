/*
 * Reuses the modifier configuration menu as a full screen of its own and turns its done option
 * into starting a local game. StartGame sets up the host and session, builds the match and puts
 * the playing state in this menu's place.
 */
namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// The modifier choice before an arcade game (Infinipuzzle): the same menu, whose last option
    /// starts the game on a new local session.
    /// </summary>
    public sealed class SelectModifierFlowMenu : ConfigureModifiersMenu
    {
        public SelectModifierFlowMenu(IController hostController, ISoundPlayer soundPlayer, IVersus versus, ISettings settings, IPlayerProfile profile)
            : base(hostController, soundPlayer, versus, settings, profile)
        {
            // Shown as a screen of its own rather than over another.
            this.SetIsOverlay(false);
        }

        public override bool UsesStrip
        {
            get { return false; }
        }

        protected override ICommand GetDone()
        {
            return new SimpleCommand(StringId.StartGame, this.StartGame, () => CommandState.Enabled);
        }

        /// <summary>
        /// Steps run in this order: the host flag is set before the local session is created for
        /// that controller, and the match is created before the session starts its game. The
        /// playing state is made last and swapped in with Replace, taking this menu's place.
        /// </summary>
        private void StartGame()
        {
            this.HostController.IsHost = true;
            this.Versus.SessionManager.CreateLocalSession(this.HostController);
            Games.Versus.CanShowFireworks = true;
            this.Versus.XOffset = 0;
            this.Versus.CreateMatch();
            this.Versus.SessionManager.CurrentSession.StartGame();
            this.SoundPlayer.Play(SoundEffect.StartGameStinger);
            this.NavigateTo(this.Versus.CreateGameState(GameStateType.Playing, this.HostController), GameStateChangeType.Replace);
        }
    }
}
