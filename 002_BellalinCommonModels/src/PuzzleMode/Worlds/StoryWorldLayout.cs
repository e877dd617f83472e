using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.PuzzleMode.Cutscenes;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.PuzzleMode.Worlds
{
    /// <summary>
    /// The plain pattern the story worlds share, the shape of <see cref="World12"/> in its plainest
    /// form: thirty levels (the Overworld walks indexes 0 to 29 and treats 29 as the end of the
    /// path) snake up the map ten to a row as World12's do, from the bottom right leftwards, then
    /// rightwards, then leftwards again, each level one map cell from the next (the map moves
    /// between neighbouring cells); level ids are world number * 100 + index; the tenth,
    /// twentieth and thirtieth levels, at the row ends, are boss battles (the last one, x29, gives
    /// the world's reward); the practice puzzle (id ending in 99) hangs off level index 19, in the
    /// free cell on its right; the arrow to the previous world sits one step before the first
    /// level (on the right, as World12's) and the arrow to the next one step past the last.
    /// Each world has its opening scene before level 1 (world 10's is World10Cutscene1), a scene
    /// after level 10 and the passage scenes around level 20; scenes with nothing to show yet are
    /// left out by Level.
    /// </summary>
    internal static class StoryWorldLayout
    {
        /// <summary>
        /// Levels in a plain world, as many as the Overworld's rules count in every world
        /// </summary>
        public const int NumberOfLevels = 30;

        /// <summary>
        /// Index of the level the practice puzzle hangs off
        /// </summary>
        public const int PracticeConnectingLevelIndex = 19;

        /// <summary>
        /// Levels on one row of the map
        /// </summary>
        private const int LevelsPerRow = 10;

        /// <summary>
        /// Avatars of the worlds, world 1 first
        /// </summary>
        public static readonly AvatarType[] WorldAvatars =
        {
            AvatarType.QueenOfTheNile, AvatarType.GoblinKing, AvatarType.SeaQueen, AvatarType.SausageKing, AvatarType.QueenBee, AvatarType.JungleKing,
            AvatarType.SnowQueen, AvatarType.LichKing, AvatarType.QueenOfHearts, AvatarType.HomecomingKing, AvatarType.DancingQueen, AvatarType.TheKing,
        };

        /// <summary>
        /// Map music of the worlds, world 1 first
        /// </summary>
        public static readonly Music[] WorldMusic =
        {
            Music.NileQueenMap, Music.GoblinKingMap, Music.SeaQueenMap, Music.SausageKingMap, Music.QueenBeeMap, Music.JungleKingMap,
            Music.IceQueenMap, Music.LichKingMap, Music.HeartQueenMap, Music.HomecomingKingMap, Music.DancingQueenMap, Music.TheKingMap,
        };

        /// <summary>
        /// Gets the map column of a level
        /// </summary>
        public static int ColumnOf(int index)
        {
            var band = index / LevelsPerRow;
            var step = index % LevelsPerRow;
            return band % 2 == 0 ? LevelsPerRow - step : 1 + step;
        }

        /// <summary>
        /// Gets the map row of a level: rows count downwards, so the path climbs from row 5
        /// </summary>
        public static int RowOf(int index)
        {
            return 5 - index / LevelsPerRow;
        }

        /// <summary>
        /// Gets the type of a level of a plain world
        /// </summary>
        public static LevelType TypeOf(int index)
        {
            return index % LevelsPerRow == LevelsPerRow - 1 ? LevelType.BossBattle : LevelType.Standard;
        }

        /// <summary>
        /// Gets the scenes of a level of a plain world
        /// </summary>
        public static Cutscene[] CutscenesOf(int worldNumber, int index)
        {
            var prefix = string.Format("World{0:00}_", worldNumber);
            switch (index)
            {
                case 0:
                    if (worldNumber == 10)
                        return new[] { CutsceneLibrary.Create(CutsceneId.World10Cutscene1, true) };
                    return new[] { Scene(prefix + "PreLevel01", true) };
                case 9:
                    return new[] { Scene(prefix + "PostLevel10", false) };
                case PracticeConnectingLevelIndex:
                    return new[] { Scene(prefix + "TransAmazonStart", true), Scene(prefix + "TransAmazonPass", false) };
                default:
                    return new Cutscene[0];
            }
        }

        /// <summary>
        /// Builds the levels of a plain world
        /// </summary>
        public static Level[] CreateLevels(int worldNumber, int numberOfLevels)
        {
            var levels = new Level[numberOfLevels];
            for (int i = 0; i < numberOfLevels; i++)
            {
                levels[i] = new Level(worldNumber * 100 + i, ColumnOf(i), RowOf(i), TypeOf(i), 1 + (i * 5) / numberOfLevels, CutscenesOf(worldNumber, i));
            }

            return levels;
        }

        /// <summary>
        /// Builds the match settings of a plain world's levels: puzzles without modifiers, and boss
        /// battles against the avatars of the three following worlds
        /// </summary>
        public static List<MatchModeSettings> CreateLevelSettings(int worldNumber, Level[] levels)
        {
            var settings = new List<MatchModeSettings>(levels.Length);
            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i].LevelType == LevelType.BossBattle)
                {
                    var player = WorldAvatars[worldNumber - 1];
                    settings.Add(new BossBattleSettings(
                        new ConfigurationModifierSettings(),
                        new AvatarType?[] { player, WorldAvatars[worldNumber % 12], WorldAvatars[(worldNumber + 1) % 12], WorldAvatars[(worldNumber + 2) % 12] },
                        new PlayerType?[] { PlayerType.Local, PlayerType.RobotHard, PlayerType.RobotHard, PlayerType.RobotHard },
                        0,
                        BossOrientation.PassingHorizontal,
                        3,
                        null,
                        null));
                }
                else
                {
                    settings.Add(new PuzzleLevelSettings(new ConfigurationModifierSettings()));
                }
            }

            return settings;
        }

        /// <summary>
        /// Builds the practice puzzle of a world in the free cell beside the level it hangs off:
        /// that level ends a rightward row, so the cell on its right is off the path
        /// </summary>
        public static PracticePuzzleInfo CreatePracticePuzzle(int worldNumber)
        {
            return CreatePracticePuzzle(worldNumber, ColumnOf(PracticeConnectingLevelIndex) + 1, RowOf(PracticeConnectingLevelIndex));
        }

        /// <summary>
        /// Builds the practice puzzle of a world at a map cell next to the level it hangs off
        /// </summary>
        public static PracticePuzzleInfo CreatePracticePuzzle(int worldNumber, int column, int row)
        {
            var level = new Level(worldNumber * 100 + 99, column, row, LevelType.PracticePuzzle, 5);
            return new PracticePuzzleInfo(level, PracticeConnectingLevelIndex, new ConfigurationModifierSettings(), false);
        }

        /// <summary>
        /// Builds the arrows to the previous world (one step before the first level) and the next
        /// world (one step past the last), each pointing the way the path goes on
        /// </summary>
        public static WorldTransitionArrow[] CreateArrows(int worldNumber, Level[] levels)
        {
            var arrows = new List<WorldTransitionArrow>();
            if (worldNumber > 1)
                arrows.Add(Arrow(levels[0], levels[1], false));
            if (worldNumber < 12)
                arrows.Add(Arrow(levels[levels.Length - 1], levels[levels.Length - 2], true));

            return arrows.ToArray();
        }

        /// <summary>
        /// Builds the arrow one step from an end level, on the side away from its neighbour (rows
        /// count downwards, as the Overworld's MenuDown adds a row)
        /// </summary>
        private static WorldTransitionArrow Arrow(Level end, Level neighbour, bool leadsToNextWorld)
        {
            int column = end.Column - neighbour.Column;
            int row = end.Row - neighbour.Row;
            var direction = column > 0 ? WorldTransitionArrow.Direction.Right
                : column < 0 ? WorldTransitionArrow.Direction.Left
                : row > 0 ? WorldTransitionArrow.Direction.Down
                : WorldTransitionArrow.Direction.Up;
            return new WorldTransitionArrow(end.Column + column, end.Row + row, direction, leadsToNextWorld);
        }

        private static Cutscene Scene(string name, bool playBeforeLevel)
        {
            return CutsceneLibrary.Create((CutsceneId)Enum.Parse(typeof(CutsceneId), name), playBeforeLevel);
        }
    }
}
