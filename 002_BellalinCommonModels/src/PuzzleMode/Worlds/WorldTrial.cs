using System.Collections.Generic;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.PuzzleMode.Worlds
{
    /// <summary>
    /// The trial's first world: world 1, laid out in the plain pattern of <see cref="StoryWorldLayout"/>
    /// </summary>
    public class WorldTrial : World
    {
        private const int WorldNumber = 1;

        public WorldTrial()
            : this(StoryWorldLayout.CreateLevels(WorldNumber, StoryWorldLayout.NumberOfLevels))
        {
        }

        private WorldTrial(Level[] levels)
            : base(
                WorldNumber - 1,
                StoryWorldLayout.WorldAvatars[WorldNumber - 1],
                StoryWorldLayout.WorldMusic[WorldNumber - 1],
                BackgroundType.QueenOfTheNile,
                StatType.DateWorld1Cleared,
                TransitionType.SlideRight,
                TransitionType.SlideLeft,
                levels,
                GetLevelSpecificMatchModeSettings(levels),
                StoryWorldLayout.CreatePracticePuzzle(WorldNumber),
                StoryWorldLayout.CreateArrows(WorldNumber, levels))
        {
        }

        /// <summary>
        /// Gets whether this is the world of the trial, which has no practice puzzle
        /// </summary>
        public override bool IsTrialWorld
        {
            get { return true; }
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
