using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// A world's practice puzzle, reached from one of its levels
    /// </summary>
    public class PracticePuzzleInfo
    {
        public PracticePuzzleInfo(Level level, int connectingLevelIndex, ConfigurationModifierSettings configurationModifierSettings, bool showModifierSelectionBeforStarting)
        {
            Level = level;
            ConnectingLevelIndex = connectingLevelIndex;
            ConfigurationModifierSettings = configurationModifierSettings;
            ShowModifierSelectionBeforStarting = showModifierSelectionBeforStarting;
        }

        /// <summary>
        /// Gets the practice level; its id ends in 99
        /// </summary>
        public Level Level { get; private set; }

        /// <summary>
        /// Gets the index of the level the practice puzzle hangs off
        /// </summary>
        public int ConnectingLevelIndex { get; private set; }

        public ConfigurationModifierSettings ConfigurationModifierSettings { get; private set; }

        public bool ShowModifierSelectionBeforStarting { get; private set; }
    }
}
