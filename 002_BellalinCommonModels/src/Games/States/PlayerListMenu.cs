/*
 * Lists one command per human player with a profile in the current session, labelled with the
 * profile name. Selecting one asks the platform overlay to show that player's profile, viewed from
 * the session host's profile. With no session the list is empty.
 */
namespace Bellalin.Common.Models.Games.States
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// The players of the online session, by name. Selecting one opens the platform's profile
    /// view for that player.
    /// </summary>
    public sealed class PlayerListMenu : VersusMenuGameStateBase
    {
        private readonly IPlatformOverlay platformOverlay;

        public PlayerListMenu(IController hostController, IPlatformOverlay platformOverlay, ISoundPlayer soundPlayer, IVersus versus, ISettings settings)
            : base(GameStateType.PlayerListMenu, hostController, settings, soundPlayer, versus, StringId.PlayerList)
        {
            this.platformOverlay = platformOverlay;
            this.SetIsOverlay(true);
        }

        public override bool UsesStrip
        {
            get { return true; }
        }

        protected override ICommand[] GetOptions()
        {
            var options = new List<ICommand>();
            if (this.Versus.SessionManager.CurrentSession == null)
            {
                return options.ToArray();
            }

            foreach (IPlayer player in this.Versus.SessionManager.CurrentSession.Players)
            {
                // Skips players with no profile and non-human player types, so neither kind gets
                // an entry.
                if (player.Profile == null || !player.PlayerType.IsHuman())
                {
                    continue;
                }

                // Copied to a loop-local so each lambda holds its own player rather than depending
                // on how the foreach variable is captured.
                IPlayer shown = player;
                // The name is formatted through ReplaceValue, so the label is the profile name as
                // it reads when the command is built.
                options.Add(new SimpleCommand(new StringDescription(StringId.ReplaceValue, new object[] { player.Profile.Name }), () => this.ShowProfile(shown), () => CommandState.Enabled));
            }

            return options.ToArray();
        }

        protected override ICommand GetBack()
        {
            return new SimpleCommand(StringId.GoBack, this.NavigateBack, () => CommandState.Enabled);
        }

        private void ShowProfile(IPlayer player)
        {
            // Reads the session again at selection time. A null host passes a null viewer profile
            // to the overlay.
            var host = this.Versus.SessionManager.CurrentSession.Host;
            this.platformOverlay.ShowProfileUX(this.HostController, host != null ? host.Profile : null, player.Profile);
        }
    }
}
