using System.Collections.Generic;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.PuzzleMode.Worlds
{
    /// <summary>
    /// World 3 of the story, SeaQueen's world, laid out in the plain pattern of <see cref="StoryWorldLayout"/>
    /// </summary>
    public class World3 : World
    {
        private const int WorldNumber = 3;

        public World3()
            : this(StoryWorldLayout.CreateLevels(WorldNumber, StoryWorldLayout.NumberOfLevels))
        {
        }

        private World3(Level[] levels)
            : base(
                WorldNumber - 1,
                StoryWorldLayout.WorldAvatars[WorldNumber - 1],
                StoryWorldLayout.WorldMusic[WorldNumber - 1],
                BackgroundType.SeaQueen,
                StatType.DateWorld3Cleared,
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
