/*
 * An overlay menu, layered on the versus through its base, where one player edits their profile's
 * handicap and hold-to-pause flag. Each option's callback assigns the chosen value straight to the
 * profile, so there is no separate save step. Back simply navigates away.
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
    /// One lobby player's own settings: the handicap and the hold-to-pause choice.
    /// </summary>
    public sealed class PlayerSettingsMenu : VersusMenuGameStateBase
    {
        /// <summary>The handicaps offered, from none to 3, the range the lobby cycles through.</summary>
        private static readonly int[] Handicaps = { 0, 1, 2, 3 };

        private readonly IPlayerProfile profile;

        public PlayerSettingsMenu(IController hostController, ISoundPlayer soundPlayer, IVersus versus, ISettings settings, IPlayerProfile profile)
            : base(GameStateType.PlayerSettingsMenu, hostController, settings, soundPlayer, versus, StringId.PlayerName)
        {
            this.profile = profile;
            this.SetIsOverlay(true);
            // Passes the profile's name as the title's ReplaceValue, so the title can name the
            // player being edited.
            this.SetAdditionalTitleInfo(StringId.ReplaceValue, profile.Name);
        }

        public override bool UsesStrip
        {
            get { return true; }
        }

        protected override ICommand[] GetOptions()
        {
            // Each option starts from the profile's current value. The handicap steps through
            // Handicaps, and hold-to-pause steps through false and true. Both options are always
            // enabled.
            return new ICommand[]
            {
                new ArgumentCommand<int>(StringId.ButtonInteraction_ChangeHandicap, StringId.ReplaceValue, (c, value) => this.profile.Handicap = value, v => CommandState.Enabled, this.profile.Handicap, Handicaps),
                new ArgumentCommand<bool>(StringId.HoldToPause, StringId.OnOffOption, (c, value) => this.profile.ShouldHoldToPause = value, v => CommandState.Enabled, this.profile.ShouldHoldToPause, false, true),
            };
        }

        protected override ICommand GetBack()
        {
            return new SimpleCommand(StringId.GoBack, this.NavigateBack, () => CommandState.Enabled);
        }
    }
}
