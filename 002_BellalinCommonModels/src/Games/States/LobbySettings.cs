/*
 * Presents the host's mode, score-to-win and modifier choices as commands. Each choice is written
 * straight into the shared ISettings and, when a profile exists, onto that profile. A mode change
 * swaps the whole MatchModeSettings entry and reloads its limits from the profile's per-mode
 * settings. It then replaces this menu with a freshly created one, because the score options
 * depend on the mode. Score changes update the selected index in place, and modifiers open as a
 * pushed state.
 */
namespace Bellalin.Common.Models.Games.States
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Games.Modes;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// The host's match settings in the lobby: the mode, the score to win and the modifiers. Each
    /// change is kept on the host's profile, so the next lobby starts with it.
    /// </summary>
    public class LobbySettings : VersusMenuGameStateBase
    {
        /// <summary>
        /// Protected so derived menus read the same objects. The profile may be null, and
        /// OnModeChanged checks it before writing the default mode.
        /// </summary>
        protected readonly ISettings settings;
        protected readonly IPlayerProfile profile;

        public LobbySettings(IController hostController, ISoundPlayer soundPlayer, IVersus versus, ISettings settings, IPlayerProfile profile)
            : base(GameStateType.LobbySettingsMenu, hostController, settings, soundPlayer, versus, StringId.GameplaySettings)
        {
            this.settings = settings;
            this.profile = profile;
            this.SetIsOverlay(true);
        }

        public override bool UsesStrip
        {
            get { return true; }
        }

        /// <summary>The modes this menu offers.</summary>
        protected virtual ModeType[] AvailableModes
        {
            // Uses the online mode list when the match player settings mark an online session, and
            // the local multiplayer list otherwise.
            get { return this.settings.MatchPlayerSettings.OnlineSession ? this.settings.OnlineMultiPlayerModes : this.settings.MultiPlayerModes; }
        }

        protected override ICommand[] GetOptions()
        {
            MatchModeLimitSettings limits = this.settings.MatchModeSettings.MatchLimitSetting;
            // Scores are offered as indices into ScoreToWinOptions, not as the values themselves.
            // With three options this gives {0, 1, 2}, and the chosen index is what OnScoreChanged
            // stores.
            var scoreOptions = new int[limits.ScoreToWinOptions.Length];
            for (int i = 0; i < scoreOptions.Length; i++)
            {
                scoreOptions[i] = i;
            }

            // The mode command starts at the current mode and cycles through AvailableModes. The
            // score command is labelled by the mode's win-limit string and is hidden when only one
            // score option exists.
            var options = new List<ICommand>
            {
                new ArgumentCommand<ModeType>(StringId.SelectMode, StringId.ReplaceValue, this.OnModeChanged, m => CommandState.Enabled, this.settings.MatchModeSettings.ModeType, this.AvailableModes),
                new ArgumentCommand<int>(this.settings.MatchModeSettings.ModeWinLimit, StringId.ReplaceValue, this.OnScoreChanged, i => scoreOptions.Length > 1 ? CommandState.Enabled : CommandState.Hidden, limits.SelectedOptionIndex, scoreOptions),
                new SimpleCommand(StringId.ActiveModifiers, this.ConfigureModifiers, () => CommandState.Enabled),
            };
            return options.ToArray();
        }

        protected override ICommand GetBack()
        {
            return new SimpleCommand(StringId.GoBack, this.NavigateBack, () => CommandState.Enabled);
        }

        /// <summary>
        /// Switches to the mode's settings entry and reopens the menu, which may then be the
        /// battle settings.
        /// </summary>
        protected virtual void OnModeChanged(ArgumentCommand<ModeType> command, ModeType modeType)
        {
            // MatchModesAvailable is indexed by the mode's numeric value, so a mode whose value is
            // 2 takes the third entry.
            this.settings.MatchModeSettings = this.settings.MatchModesAvailable[(int)modeType];
            // Loads the profile's saved limits for the new mode into the new entry's limit
            // settings. With no profile, or a mode ProfileLimits does not map, null is passed in.
            LimitSettings.UpdateMatchModeLimitSettings(this.ProfileLimits(modeType), this.settings.MatchModeSettings.MatchLimitSetting);
            if (this.profile != null)
            {
                // Without a profile, only the shared settings change.
                this.profile.MultiplayerSettings.DefaultModeType = modeType;
            }

            // The new menu rebuilds the score command from the new mode's limits. Replace marks
            // this menu complete, so it takes no input before the new one appears.
            this.NavigateTo(this.Versus.CreateGameState(GameStateType.LobbySettingsMenu, this.HostController), GameStateChangeType.Replace);
        }

        private void OnScoreChanged(ArgumentCommand<int> command, int index)
        {
            // Stored as the option index, matching the scoreOptions built in GetOptions, and then
            // written to the profile along with the rest of the mode settings.
            this.settings.MatchModeSettings.MatchLimitSetting.SelectedOptionIndex = index;
            LimitSettings.SaveToProfile(this.profile, this.settings.MatchModeSettings);
        }

        private void ConfigureModifiers()
        {
            // Pushed, so this menu stays below the modifiers menu. Whether it is marked complete
            // depends on whether the created state is an overlay.
            this.NavigateTo(this.Versus.CreateGameState(GameStateType.ConfigureModifiersMenu, this.HostController), GameStateChangeType.Push);
        }

        /// <summary>
        /// Only Freeplay, Elimination, PuzzleRace and TugOfWar have limits stored on the profile.
        /// Every other mode, and a null profile, gives null.
        /// </summary>
        private LimitSettings ProfileLimits(ModeType modeType)
        {
            if (this.profile == null)
            {
                return null;
            }

            switch (modeType)
            {
                case ModeType.Freeplay:
                    return this.profile.FreeplaySettings;
                case ModeType.Elimination:
                    return this.profile.EliminationSettings;
                case ModeType.PuzzleRace:
                    return this.profile.PuzzleRaceSettings;
                case ModeType.TugOfWar:
                    return this.profile.TugOfWarSettings;
                default:
                    return null;
            }
        }
    }
}
