using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.PuzzleMode.Worlds
{
    /// <summary>
    /// Match mode settings for a story endless-puzzle level of 3, 4 or 12 segments
    /// </summary>
    internal class InfinipuzzleSettings : MatchModeSettings
    {
        /// <summary>
        /// Segment counts the level can be played with; the level type picks one
        /// </summary>
        private static readonly int[] SegmentOptions = { 3, 4, 12 };

        public InfinipuzzleSettings(ConfigurationModifierSettings configurationModifierSettings, StatType? timeStat, StatType? resetsStat)
        {
            ModeType = ModeType.InfinitePuzzleStory;
            PuzzleFormat = PuzzleFormat.StoryInfinipuzzle;
            LoadBoardFromPuzzleFactory = true;
            NewRowAdditionStyle = NewRowAdditionStyle.BurstOfSmallPuzzlesUntilLimit;
            MatchLimitSetting = new MatchModeLimitSettings(SegmentOptions, 0, configurationModifierSettings);
            TimeStat = timeStat;
            ResetsStat = resetsStat;
        }

        public StatType? TimeStat { get; private set; }

        public StatType? ResetsStat { get; private set; }
    }
}
