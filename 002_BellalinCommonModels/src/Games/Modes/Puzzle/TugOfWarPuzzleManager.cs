using System.Collections.Generic;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Games.Modes.Puzzle
{
    /// <summary>
    /// The run of puzzles shared by the boards of a tug of war match: every board gets the same
    /// puzzle for the same segment
    /// </summary>
    public class TugOfWarPuzzleManager
    {
        private readonly List<int> puzzleIds;
        private readonly IRandomHelper random;
        private readonly ConfigurationModifierSettings configurationModifierSettings;

        public TugOfWarPuzzleManager(IRandomHelper random, ConfigurationModifierSettings configurationModifierSettings)
        {
            this.puzzleIds = new List<int>();
            this.random = random;
            this.configurationModifierSettings = configurationModifierSettings;
        }

        /// <summary>
        /// Gets the id of the puzzle for a segment, picking new ones as the match goes on
        /// </summary>
        public int GetPuzzleId(int index, IPuzzleModeFactory puzzleModeFactory)
        {
            while (puzzleIds.Count <= index)
            {
                var settings = new PuzzleSettings { PuzzleFormat = PuzzleFormat.TugOfWar };
                settings.AllPuzzleIds.AddRange(puzzleIds);
                puzzleIds.Add(puzzleModeFactory.GetNextPuzzleID(random, settings, configurationModifierSettings));
            }

            return puzzleIds[index];
        }

        /// <summary>
        /// Gets settings naming a tug of war puzzle
        /// </summary>
        public PuzzleSettings GetPuzzleSettings(int puzzleId)
        {
            return new PuzzleSettings { PuzzleFormat = PuzzleFormat.TugOfWar, PuzzleId = puzzleId };
        }
    }
}
