using System.Collections.Generic;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.PuzzleMode.Worlds
{
    /// <summary>
    /// World 8 of the story, LichKing's world, laid out in the plain pattern of <see cref="StoryWorldLayout"/>
    /// </summary>
    public class World8 : World
    {
        private const int WorldNumber = 8;

        public World8()
            : this(StoryWorldLayout.CreateLevels(WorldNumber, StoryWorldLayout.NumberOfLevels))
        {
        }

        private World8(Level[] levels)
            : base(
                WorldNumber - 1,
                StoryWorldLayout.WorldAvatars[WorldNumber - 1],
                StoryWorldLayout.WorldMusic[WorldNumber - 1],
                BackgroundType.LichKing,
                StatType.DateWorld8Cleared,
                TransitionType.SlideRight,
                TransitionType.SlideLeft,
                levels,
                GetLevelSpecificMatchModeSettings(levels),
                StoryWorldLayout.CreatePracticePuzzle(WorldNumber),
                StoryWorldLayout.CreateArrows(WorldNumber, levels))
        {
        }

        /// <summary>
        /// Returns the settings for this world's levels in play order
        /// </summary>
        private static List<MatchModeSettings> GetLevelSpecificMatchModeSettings(Level[] levels)
        {
            return StoryWorldLayout.CreateLevelSettings(WorldNumber, levels);
        }
    }
}
