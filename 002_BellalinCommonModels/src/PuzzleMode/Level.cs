using System;
using Bellalin.Common.Models.PuzzleMode.Cutscenes;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// A level on the story map
    /// </summary>
    public class Level
    {
        /// <summary>
        /// Creates a level
        /// </summary>
        /// <param name="id">Level id: world number * 100 + index, e.g. 100 for the first level</param>
        /// <param name="column">Map column of the level</param>
        /// <param name="row">Map row of the level</param>
        /// <param name="levelType">Kind of level</param>
        /// <param name="difficulty">Difficulty shown for the level, 1 to 5</param>
        /// <param name="cutscenes">Scenes played before or after the level; null entries, scenes with nothing to show yet, are left out</param>
        public Level(int id, int column, int row, LevelType levelType, int difficulty, params Cutscene[] cutscenes)
        {
            Id = id;
            Column = column;
            Row = row;
            LevelType = levelType;
            Difficulty = difficulty;
            Cutscenes = cutscenes == null ? new Cutscene[0] : Array.FindAll(cutscenes, cutscene => cutscene != null);
            LevelIdOverride = -1;
            PuzzleIdOverride = -1;
        }

        public int Id { get; private set; }

        public int Column { get; private set; }

        public int Row { get; private set; }

        /// <summary>
        /// Gets the map cell of the level as a vector, X the column and Y the row
        /// </summary>
        public Vector2 Position
        {
            get { return new Vector2(Column, Row); }
        }

        public LevelType LevelType { get; private set; }

        public int Difficulty { get; private set; }

        public Cutscene[] Cutscenes { get; private set; }

        /// <summary>
        /// Gets or sets the id saved for the level in place of <see cref="Id"/>, or -1
        /// </summary>
        public int LevelIdOverride { get; set; }

        /// <summary>
        /// Gets the id the level is saved under
        /// </summary>
        public int LevelIdWithOverride
        {
            get { return LevelIdOverride == -1 ? Id : LevelIdOverride; }
        }

        /// <summary>
        /// Gets or sets the puzzle played in place of the one the map position gives, or -1
        /// </summary>
        public int PuzzleIdOverride { get; set; }

        /// <summary>
        /// Gets or sets whether the avatar still has to hop onto the level after it was cleared
        /// </summary>
        public bool IsPendingHop { get; set; }

        /// <summary>
        /// Gets or sets how often the level's tile has been squashed by the avatar
        /// </summary>
        public int TimesSquashed { get; set; }
    }
}
