using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// Tells the player a configuration modifier has come into play
    /// </summary>
    public class ModifierNotificationMessage : SimulationMessage
    {
        /// <summary>
        /// Creates the message for a modifier
        /// </summary>
        public ModifierNotificationMessage(ConfigurationModifier configurationModifier)
        {
            Name = SimulationMessageType.ModifierNotification;
            ConfigurationModifier = configurationModifier;
            Argument = configurationModifier;
        }

        /// <summary>
        /// Gets the modifier
        /// </summary>
        public ConfigurationModifier ConfigurationModifier { get; private set; }
    }
}
