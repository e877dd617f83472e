namespace Bellalin.Common.Models.Commands
{
    using System;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;

    /// <summary>
    /// A menu option that picks one modifier from a grid; each modifier shows its standing
    /// (locked, available, active, …) and the row describes the modifiers that are on.
    /// </summary>
    public class ConfigurationModifierCommand : ArgumentCommand<ConfigurationModifier>
    {
        private readonly Func<ConfigurationModifier, ConfigurationModifierAvailability> getStatus;
        private readonly ConfigurationModifierSettings configurationModifierSettings;

        public ConfigurationModifierCommand(
            StringId id,
            StringId optionId,
            Action<ArgumentCommand<ConfigurationModifier>, ConfigurationModifier> onChanged,
            Func<ConfigurationModifier, CommandState> getCommandState,
            ConfigurationModifierSettings configurationModifierSettings,
            Func<ConfigurationModifier, ConfigurationModifierAvailability> getStatus,
            ConfigurationModifier selectedOption,
            params ConfigurationModifier[] options)
            : base(id, optionId, onChanged, getCommandState, selectedOption, options)
        {
            this.configurationModifierSettings = configurationModifierSettings;
            this.getStatus = getStatus;
            this.ActiveDescription = new ConfigurationModifierDescription(configurationModifierSettings);
        }

        /// <summary>The modifiers that are on; rebuilt (and marked dirty) when a choice is made.</summary>
        public ConfigurationModifierDescription ActiveDescription { get; private set; }

        public ConfigurationModifierAvailability GetStatusHandler(ConfigurationModifier modifier)
        {
            return this.getStatus(modifier);
        }

        /// <summary>The text of the row: the modifiers that are on.</summary>
        public IStringDescription GetCommandDescription()
        {
            this.ActiveDescription = new ConfigurationModifierDescription(this.configurationModifierSettings) { IsDirty = true };
            return this.ActiveDescription;
        }
    }
}
