/*
 * An overlay menu with two options: a selector over the unlockable modifiers and a done option.
 * Select on the selector is caught in OnInput and turns the highlighted modifier on or off through
 * Toggle. The selector's own callback does nothing. The selector shows each modifier's
 * availability from GetStatus, which reports Locked for any modifier the profile has not unlocked.
 * Every change goes into the shared match mode settings, and on exit those settings are written to
 * the host's profile.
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
    /// Chooses the modifiers of the current mode. Left and right pick a modifier, select turns it
    /// on or off. Locked modifiers cannot be turned on, nor more than the profile may use at
    /// once. The choice is kept on the host's profile for the mode.
    /// </summary>
    public class ConfigureModifiersMenu : VersusMenuGameStateBase
    {
        protected readonly ISettings settings;
        protected readonly IPlayerProfile profile;
        /// <summary>
        /// Built in GetOptions. OnInput finds it by comparing references with the selected option's
        /// inner command, so it must be the same instance that was returned in the options.
        /// </summary>
        private ConfigurationModifierCommand modifiers;

        public ConfigureModifiersMenu(IController hostController, ISoundPlayer soundPlayer, IVersus versus, ISettings settings, IPlayerProfile profile)
            : base(GameStateType.ConfigureModifiersMenu, hostController, settings, soundPlayer, versus, StringId.ActiveModifiers)
        {
            this.settings = settings;
            this.profile = profile;
            this.SetIsOverlay(true);
        }

        public override bool UsesStrip
        {
            get { return true; }
        }

        private ConfigurationModifierSettings ModifierSettings
        {
            get { return this.settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings; }
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            // The index is checked for a negative value before the options array is indexed, so
            // input with nothing selected falls through to the base menu.
            if (!this.IsComplete && inputType.Matches(ActionType.SelectOption) && this.SelectedOptionsIndex >= 0 && this.Options[this.SelectedOptionsIndex].InnerCommand == this.modifiers)
            {
                this.Toggle(this.modifiers.SelectedOption);
                return true;
            }

            return base.OnInput(controller, inputType);
        }

        public override void Exit(IGameState nextGameState)
        {
            base.Exit(nextGameState);
            // Runs on every way out, back and done included, after the base exit, so the profile
            // always gets the last toggles.
            LimitSettings.SaveToProfile(this.profile, this.settings.MatchModeSettings);
        }

        protected override ICommand[] GetOptions()
        {
            // The change callback is empty, so moving through the modifiers changes nothing. The
            // selector starts on the first unlockable modifier.
            this.modifiers = new ConfigurationModifierCommand(
                StringId.ActiveModifiers,
                StringId.ModifierName,
                (c, m) => { },
                m => CommandState.Enabled,
                this.ModifierSettings,
                this.GetStatus,
                ConfigurationModifierSettings.UnlockableModifiers[0],
                ConfigurationModifierSettings.UnlockableModifiers);
            return new ICommand[] { this.modifiers, this.GetDone() };
        }

        protected override ICommand GetBack()
        {
            return new SimpleCommand(StringId.GoBack, this.NavigateBack, () => CommandState.Enabled);
        }

        /// <summary>The last option: done returns to the state below.</summary>
        protected virtual ICommand GetDone()
        {
            return new SimpleCommand(StringId.GoBack, this.NavigateBack, () => CommandState.Enabled);
        }

        private bool IsUnlocked(ConfigurationModifier modifier)
        {
            // With no profile or no unlockable settings, every modifier counts as unlocked.
            return this.profile == null || this.profile.UnlockableSettings == null || this.profile.UnlockableSettings.IsModifierUnlocked(modifier);
        }

        private ConfigurationModifierAvailability GetStatus(ConfigurationModifier modifier)
        {
            // A locked modifier shows as Locked whatever availability is stored for it.
            return this.IsUnlocked(modifier) ? this.ModifierSettings.GetModifier(modifier) : ConfigurationModifierAvailability.Locked;
        }

        private void Toggle(ConfigurationModifier modifier)
        {
            // Turning a modifier off is always allowed and is answered with the cancel sound.
            if (this.ModifierSettings.HasModifierEnabled(modifier))
            {
                this.ModifierSettings.SetModifier(modifier, ConfigurationModifierAvailability.Available);
                this.SoundPlayer.Play(SoundEffect.CancelOption);
                return;
            }

            // Only the unlockable modifiers are counted against the limit.
            int enabled = 0;
            foreach (ConfigurationModifier other in ConfigurationModifierSettings.UnlockableModifiers)
            {
                if (this.ModifierSettings.HasModifierEnabled(other))
                {
                    enabled++;
                }
            }

            // Without a profile the limit is 1. For example, with one modifier already on, enabled
            // is 1, and 1 >= 1 refuses a second.
            int maximum = this.profile != null && this.profile.UnlockableSettings != null ? this.profile.UnlockableSettings.MaxNumberOfConcurrentModifiers : 1;
            if (!this.IsUnlocked(modifier) || enabled >= maximum)
            {
                this.SoundPlayer.Play(SoundEffect.CancelOption);
                return;
            }

            this.ModifierSettings.SetModifier(modifier, ConfigurationModifierAvailability.Enabled);
            this.SoundPlayer.Play(SoundEffect.SelectOption);
        }
    }
}
