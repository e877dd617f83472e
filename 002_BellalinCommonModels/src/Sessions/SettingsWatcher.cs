namespace Bellalin.Common.Models.Sessions
{
    using Bellalin.Common.Models.Games.Modes;
    using Bellalin.Common.Models.Settings;

    /// <summary>
    /// Notices when the host changes the lobby's mode or match limits, so a network session can
    /// send the new settings to the other machines.
    /// </summary>
    public class SettingsWatcher
    {
        public SettingsWatcher(ISettings settings)
        {
            this.settings = settings;
            this.TakeSnapshot();
        }

        /// <summary>
        /// True when the last change that NeedToSendSettingsChanges reported included the mode.
        /// </summary>
        public bool ModeTypeChanged { get; private set; }

        /// <summary>
        /// True once for each change of the mode or the limits since the last call.
        /// </summary>
        public bool NeedToSendSettingsChanges()
        {
            MatchModeSettings matchModeSettings = this.settings.MatchModeSettings;
            MatchModeLimitSettings limits = matchModeSettings.MatchLimitSetting;
            this.ModeTypeChanged = matchModeSettings.ModeType != this.modeType;
            bool changed = this.ModeTypeChanged ||
                limits.SelectedOptionIndex != this.selectedOptionIndex ||
                limits.IsRubberBandingEnabled != this.isRubberBandingEnabled ||
                limits.UseSameBoards != this.useSameBoards ||
                limits.BlockBadMoves != this.blockBadMoves ||
                limits.SlowDownFinalShot != this.slowDownFinalShot ||
                limits.ConfigurationModifierSettings.EnabledModifiers != this.enabledModifiers;
            if (changed)
            {
                this.TakeSnapshot();
            }

            return changed;
        }

        private void TakeSnapshot()
        {
            MatchModeSettings matchModeSettings = this.settings.MatchModeSettings;
            MatchModeLimitSettings limits = matchModeSettings.MatchLimitSetting;
            this.modeType = matchModeSettings.ModeType;
            this.selectedOptionIndex = limits.SelectedOptionIndex;
            this.isRubberBandingEnabled = limits.IsRubberBandingEnabled;
            this.useSameBoards = limits.UseSameBoards;
            this.blockBadMoves = limits.BlockBadMoves;
            this.slowDownFinalShot = limits.SlowDownFinalShot;
            this.enabledModifiers = limits.ConfigurationModifierSettings.EnabledModifiers;
        }

        private readonly ISettings settings;
        private ModeType modeType;
        private int selectedOptionIndex;
        private bool isRubberBandingEnabled;
        private bool useSameBoards;
        private bool blockBadMoves;
        private bool slowDownFinalShot;
        private ConfigurationModifier enabledModifiers;
    }
}
