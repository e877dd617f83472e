/*
 * Offers the current session's privacy as one cycling command that writes straight to the session.
 * With no session the menu has no entries, only back.
 */
namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Sessions;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// The host's settings for an online session: who may join.
    /// </summary>
    public sealed class OnlineSettingsMenu : VersusMenuGameStateBase
    {
        public OnlineSettingsMenu(IController hostController, ISoundPlayer soundPlayer, IVersus versus, ISettings settings)
            : base(GameStateType.OnlineSettingsMenu, hostController, settings, soundPlayer, versus, StringId.OnlineSettings)
        {
            this.SetIsOverlay(true);
        }

        public override bool UsesStrip
        {
            get { return true; }
        }

        private ISession Session
        {
            get { return this.Versus.SessionManager.CurrentSession; }
        }

        protected override ICommand[] GetOptions()
        {
            if (this.Session == null)
            {
                return new ICommand[0];
            }

            // Evaluated once, when the options are built. A guest sees the privacy value as
            // disabled rather than hidden.
            CommandState hostOnly = this.Session.IsLocalPlayerHost ? CommandState.Enabled : CommandState.Disabled;
            // The setter reads Session again when it runs, so it changes whichever session is
            // current at that moment. The choices are Public, FriendsOnly and Private, starting at
            // the current value.
            return new ICommand[]
            {
                new ArgumentCommand<SessionPrivacy>(StringId.OnlineSettings, StringId.ReplaceValue, (c, value) => this.Session.SessionPrivacy = value, v => hostOnly, this.Session.SessionPrivacy, SessionPrivacy.Public, SessionPrivacy.FriendsOnly, SessionPrivacy.Private),
            };
        }

        protected override ICommand GetBack()
        {
            return new SimpleCommand(StringId.GoBack, this.NavigateBack, () => CommandState.Enabled);
        }
    }
}
