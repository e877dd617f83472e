/*
 * Builds the lobby's pause overlay as a list of commands whose visibility comes from two checks:
 * whether the opener is the host, and whether the current session is online. Each entry replaces
 * this overlay with another state. Some are created through the versus by type; others are built
 * directly from the stored settings, platform overlay and opener profile. Leaving goes through a
 * confirmation whose callback clears the match and pops to the multiplayer mode menu. Back simply
 * pops this overlay.
 */
namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// The lobby's pause menu: the host's match settings, online settings and player list, the
    /// opener's own settings, the options, and leaving the lobby.
    /// </summary>
    public sealed class LobbyMenu : VersusMenuGameStateBase
    {
        private readonly ISettings settings;
        private readonly IPlayerProfile hostProfile;
        private readonly IPlatformOverlay platformOverlay;

        public LobbyMenu(IController hostController, ISoundPlayer soundPlayer, IVersus versus, ISettings settings, IPlayerProfile hostProfile, IPlatformOverlay platformOverlay)
            : base(GameStateType.LobbyMenu, hostController, settings, soundPlayer, versus, StringId.Pause)
        {
            this.settings = settings;
            this.hostProfile = hostProfile;
            this.platformOverlay = platformOverlay;
            // The opener starts as the host and can be reassigned later. The visibility lambdas
            // read it when they are evaluated, not when the commands are built.
            this.Opener = hostProfile;
            this.SetIsOverlay(true);
        }

        /// <summary>The profile of the player who opened the menu; its settings are offered.</summary>
        public IPlayerProfile Opener { get; set; }

        public override bool UsesStrip
        {
            get { return true; }
        }

        private bool IsHost
        {
            // A missing opener or host profile counts as the host, so every host-only entry shows.
            // Otherwise the player ids must match: an opener with id 2 and a host with id 1 hides
            // the gameplay and online settings.
            get { return this.Opener == null || this.hostProfile == null || this.Opener.PlayerId == this.hostProfile.PlayerId; }
        }

        private bool IsOnline
        {
            // No session counts as offline, so the player list and online settings stay hidden
            // until a non-local session exists.
            get { return this.Versus.SessionManager.CurrentSession != null && !this.Versus.SessionManager.CurrentSession.IsLocal; }
        }

        protected override ICommand[] GetOptions()
        {
            // Online settings need both host and online, while the player list needs only online.
            // A guest in an online lobby therefore sees the list but not the settings. Leave is
            // always enabled.
            return new ICommand[]
            {
                new SimpleCommand(StringId.GameplaySettings, () => this.Open(GameStateType.LobbySettingsMenu), () => this.IsHost ? CommandState.Enabled : CommandState.Hidden),
                new SimpleCommand(StringId.OnlineSettings, () => this.Open(GameStateType.OnlineSettingsMenu), () => this.IsHost && this.IsOnline ? CommandState.Enabled : CommandState.Hidden),
                new SimpleCommand(StringId.PlayerList, () => this.Open(GameStateType.PlayerListMenu), () => this.IsOnline ? CommandState.Enabled : CommandState.Hidden),
                new SimpleCommand(StringId.ButtonInteraction_ChangeSettings, this.OpenPlayerSettings, () => this.Opener != null ? CommandState.Enabled : CommandState.Hidden),
                new SimpleCommand(StringId.ViewSettings, this.OpenOptions, () => this.Opener != null ? CommandState.Enabled : CommandState.Hidden),
                new SimpleCommand(StringId.AccessibilityLeaveButton, this.Leave, () => CommandState.Enabled),
            };
        }

        protected override ICommand GetBack()
        {
            return new SimpleCommand(StringId.GoBack, this.NavigateBack, () => CommandState.Enabled);
        }

        private void Open(GameStateType gameStateType)
        {
            // Replace is neither an alert nor a push, so per GameStateBase.Leaves this menu is
            // marked complete and takes no more input.
            this.NavigateTo(this.Versus.CreateGameState(gameStateType, this.HostController), GameStateChangeType.Replace);
        }

        private void OpenPlayerSettings()
        {
            // Built directly with the opener's profile, which CreateGameState is not given, so the
            // opener's settings are edited rather than the host's.
            this.NavigateTo(new PlayerSettingsMenu(this.HostController, this.SoundPlayer, this.Versus, this.settings, this.Opener), GameStateChangeType.Replace);
        }

        private void OpenOptions()
        {
            this.NavigateTo(new OptionsMenu(this.Opener, this.HostController, this.platformOverlay, this.settings, this.SoundPlayer, OptionsMenu.OptionsMenuState.General, this.Versus, true), GameStateChangeType.Replace);
        }

        /// <summary>Asks first, then ends the session and goes back to the multiplayer menu.</summary>
        private void Leave()
        {
            // The confirmation replaces this menu. Its callback returns a Pop request targeting
            // the nearest SelectMultiplayerMode state, not just the state below.
            this.NavigateTo(
                new ConfirmationMenu(
                    this.HostController,
                    this.SoundPlayer,
                    this.Versus,
                    this.settings,
                    StringId.AreYouSureYouWantToLeaveTheMatch,
                    versus =>
                    {
                        // The match is cleared before the request is returned, so it is already
                        // gone by the time the pop can be carried out.
                        versus.ClearMatch();
                        return new GameStateChangeRequest(GameStateType.SelectMultiplayerMode, GameStateChangeType.Pop);
                    },
                    true),
                GameStateChangeType.Replace);
        }
    }
}
