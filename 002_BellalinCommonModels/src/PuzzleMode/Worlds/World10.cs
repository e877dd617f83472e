using System.Collections.Generic;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.PuzzleMode.Worlds
{
    /// <summary>
    /// World 10 of the story, HomecomingKing's world, laid out in the plain pattern of <see cref="StoryWorldLayout"/>
    /// </summary>
    public class World10 : World
    {
        private const int WorldNumber = 10;

        public World10()
            : this(StoryWorldLayout.CreateLevels(WorldNumber, StoryWorldLayout.NumberOfLevels))
        {
        }

        private World10(Level[] levels)
            : base(
                WorldNumber - 1,
                StoryWorldLayout.WorldAvatars[WorldNumber - 1],
                StoryWorldLayout.WorldMusic[WorldNumber - 1],
                BackgroundType.HomecomingKing,
                StatType.DateWorld10Cleared,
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
