using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.PuzzleMode.Worlds
{
    /// <summary>
    /// Match mode settings for a standard story puzzle level
    /// </summary>
    internal class PuzzleLevelSettings : MatchModeSettings
    {
        /// <summary>
        /// Settings for a puzzle with the given modifiers and no stats of its own
        /// </summary>
        public PuzzleLevelSettings(ConfigurationModifierSettings configurationModifierSettings)
        {
            ModeType = ModeType.StandardStoryPuzzle;
            PuzzleFormat = PuzzleFormat.Story;
            LoadBoardFromPuzzleFactory = true;
            MatchLimitSetting = new MatchModeLimitSettings(new[] { 0 }, 0, configurationModifierSettings);
        }

        /// <summary>
        /// Settings for a puzzle that records its times, resets and easiest and hardest puzzles
        /// in the given stats
        /// </summary>
        public PuzzleLevelSettings(ConfigurationModifierSettings configurationModifierSettings, StatType timeStat, StatType resetsStat, StatType dateStartedStat, StatType easiestPuzzleStat, StatType easiestPuzzleAttemptsStat, StatType hardestPuzzleStat, StatType hardestPuzzleAttemptsStat)
            : this(configurationModifierSettings)
        {
            TimeStat = timeStat;
            ResetsStat = resetsStat;
            DateStartedStat = dateStartedStat;
            EasiestPuzzleStat = easiestPuzzleStat;
            EasiestPuzzleAttemptsStat = easiestPuzzleAttemptsStat;
            HardestPuzzleStat = hardestPuzzleStat;
            HardestPuzzleAttemptsStat = hardestPuzzleAttemptsStat;
        }

        public StatType? TimeStat { get; private set; }

        public StatType? ResetsStat { get; private set; }

        public StatType? DateStartedStat { get; private set; }

        public StatType? EasiestPuzzleStat { get; private set; }

        public StatType? EasiestPuzzleAttemptsStat { get; private set; }

        public StatType? HardestPuzzleStat { get; private set; }

        public StatType? HardestPuzzleAttemptsStat { get; private set; }
    }
}
