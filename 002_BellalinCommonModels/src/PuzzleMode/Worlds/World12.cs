/*
 * Builds the puzzle-mode content of World12: a World subclass whose constructor passes fixed map
 * values and two per-level tables to the base class. GetLevels builds thirty Level objects. The
 * first twenty-eight come from the LevelCells table and a tier formula, and the last two come from
 * GetLevel29 and GetLevel30. GetLevelSpecificMatchModeSettings builds thirty match settings in the
 * same level order. The GameServiceSettings flag Level30IsPuzzleRace is read in three places and
 * must steer them alike, because it swaps which of the final two levels is the twelve-segment
 * infinipuzzle and which is the boss battle, in both lists.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.PuzzleMode.Cutscenes;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.PuzzleMode.Worlds
{
    /// <summary>
    /// Only the constructor is public. Every helper is static because it runs inside the base
    /// constructor call, before any instance exists, so it can depend only on its
    /// gameServiceSettings argument and static data such as LevelCells.
    /// </summary>
    public class World12 : World
    {
        /// <summary>
        /// Both helper calls receive the same gameServiceSettings, which keeps the final two levels
        /// and the final two match settings in the same order. The transition arrow sits at cell
        /// (10, 5), one column right of level 1200's cell (9, 5), where the LevelCells path begins.
        /// </summary>
        public World12(GameServiceSettings gameServiceSettings)
            : base(11, AvatarType.TheKing, Bellalin.Common.Models.Sounds.Music.TheKingMap, Bellalin.Common.Models.Games.BackgroundType.TheKing, StatType.DateWorld12Cleared,
                  Bellalin.Common.Models.Games.TransitionType.SlideRight, Bellalin.Common.Models.Games.TransitionType.SlideLeft, GetLevels(gameServiceSettings),
                  GetLevelSpecificMatchModeSettings(gameServiceSettings), StoryWorldLayout.CreatePracticePuzzle(12, 10, 2), new[] { new WorldTransitionArrow(10, 5, WorldTransitionArrow.Direction.Right, false) })
        {
        }

        /// <summary>
        /// Map cells of levels 1200 to 1227, each next to the one before; the path ends beside
        /// 1228 at (2, 2), which leads on to 1229 at (2, 1).
        /// </summary>
        private static readonly int[,] LevelCells =
        {
            { 9, 5 }, { 8, 5 }, { 7, 5 }, { 6, 5 }, { 5, 5 }, { 4, 5 }, { 3, 5 }, { 2, 5 }, { 1, 5 }, { 1, 4 },
            { 2, 4 }, { 3, 4 }, { 4, 4 }, { 5, 4 }, { 6, 4 }, { 7, 4 }, { 8, 4 }, { 9, 4 }, { 10, 4 }, { 10, 3 },
            { 9, 3 }, { 8, 3 }, { 7, 3 }, { 6, 3 }, { 5, 3 }, { 4, 3 }, { 3, 3 }, { 2, 3 },
        };

        /// <summary>
        /// Builds the thirty levels of this world: bosses at 1209 and 1219, and the last two levels
        /// from GetLevel29 and GetLevel30.
        /// </summary>
        private static Level[] GetLevels(GameServiceSettings gameServiceSettings)
        {
            // Thirty slots: indexes 0 to 27 are filled by the loop from LevelCells, and indexes 28
            // and 29 are filled afterwards by the two helpers.
            Level[] levels = new Level[30];
            // The bound 28 must equal the row count of LevelCells. Raising it without adding rows
            // throws IndexOutOfRangeException at LevelCells[i, 0], and lowering it leaves the
            // later slots null.
            for (int i = 0; i < 28; i++)
            {
                // Levels without a story scene get an empty array, not null.
                Cutscene[] cutscenes = new Cutscene[0];
                // Level id is 1200 + i, so these checks attach scenes to levels 1200, 1201, 1209,
                // 1219 and 1227. Level 1200 alone gets two scenes, and its first scene is the only
                // one created with true.
                if (i == 0)
                    cutscenes = new[] { CutsceneLibrary.Create(CutsceneId.World12_PreLevel01, true), CutsceneLibrary.Create(CutsceneId.World12_ArchitectIntroduction, false) };
                else if (i == 1)
                    cutscenes = new[] { CutsceneLibrary.Create(CutsceneId.World12_FirstPower, false) };
                else if (i == 9)
                    cutscenes = new[] { CutsceneLibrary.Create(CutsceneId.World12_PostLevel10, false), CutsceneLibrary.Create(CutsceneId.World12_ArchitectFirstBossRating, false) };
                else if (i == 19)
                    cutscenes = new[] { CutsceneLibrary.Create(CutsceneId.World12_ArchitectSecondBossRating, false) };
                else if (i == 27)
                    cutscenes = new[] { CutsceneLibrary.Create(CutsceneId.World12_YummiesKill, false) };

                // The fifth argument grows in steps of six levels through integer division. For i
                // = 5 it is 1 + 25 / 30 = 1, for i = 6 it is 1 + 30 / 30 = 2, and for i = 27 it is
                // 1 + 135 / 30 = 5. So indexes 0–5 get 1, 6–11 get 2, 12–17 get 3, 18–23 get 4 and
                // 24–27 get 5, the same top value the last two levels use.
                levels[i] = new Level(1200 + i, LevelCells[i, 0], LevelCells[i, 1], StoryWorldLayout.TypeOf(i), 1 + (i * 5) / 30, cutscenes);
            }

            // The last two levels come from helpers because their types depend on
            // Level30IsPuzzleRace. Their cells (2, 2) and (2, 1) continue the path past the last
            // LevelCells cell (2, 3).
            levels[28] = GetLevel29(gameServiceSettings);
            levels[29] = GetLevel30(gameServiceSettings);
            return levels;
        }

        /// <summary>
        /// Returns level 1228 at (2, 2) with value 5 and scene World12Cutscene6 in both branches.
        /// Only the level type depends on the flag. GetLevel30 makes the opposite choice, so
        /// exactly one of the two final levels is a BossBattle and the other is
        /// InfinipuzzleTwelveSegments.
        /// </summary>
        private static Level GetLevel29(GameServiceSettings gameServiceSettings)
        {
            // True makes this level the infinipuzzle and leaves the boss battle for level 1229.
            if (gameServiceSettings.Level30IsPuzzleRace)
            {
                return new Level(1228, 2, 2, LevelType.InfinipuzzleTwelveSegments, 5,
                    World12CutscenesHelper.SceneForLevel(CutsceneId.World12Cutscene6));
            }
            else
            {
                // False puts the boss battle first, here at 1228.
                return new Level(1228, 2, 2, LevelType.BossBattle, 5, World12CutscenesHelper.SceneForLevel(CutsceneId.World12Cutscene6));
            }
        }

        /// <summary>
        /// Returns level 1229 at (2, 1), directly below 1228's cell, with value 5 and scene
        /// World12Cutscene8. Its type is always the one GetLevel29 did not choose for the same
        /// flag.
        /// </summary>
        private static Level GetLevel30(GameServiceSettings gameServiceSettings)
        {
            if (gameServiceSettings.Level30IsPuzzleRace)
            {
                return new Level(1229, 2, 1, LevelType.BossBattle, 5, World12CutscenesHelper.SceneForLevel(CutsceneId.World12Cutscene8));
            }
            else
            {
                return new Level(1229, 2, 1, LevelType.InfinipuzzleTwelveSegments, 5, World12CutscenesHelper.SceneForLevel(CutsceneId.World12Cutscene8));
            }
        }

        /// <summary>
        /// Builds one settings entry per level, thirty in all, in GetLevels order. The order is
        /// nine puzzles, a tier-one boss battle, nine puzzles, a tier-two boss battle and eight
        /// puzzles, followed by the infinipuzzle and the tier-three boss in an order set by the
        /// flag. The fixed boss entries therefore sit at positions 9 and 19. Every puzzle entry
        /// passes the same seven World12 stat types and differs only in its modifiers, so adding or
        /// removing an entry shifts every later position by one.
        /// </summary>
        private static List<MatchModeSettings> GetLevelSpecificMatchModeSettings(GameServiceSettings gameServiceSettings)
        {
            List<MatchModeSettings> configurations = new List<MatchModeSettings>();

            // Positions 0 to 8 each combine exactly two modifiers, all drawn from the eight that
            // the first two boss battles mark as Random.
            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RepeatedColorLock, ConfigurationModifier.RowShift),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));


            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.StaggeredBlockLock, ConfigurationModifier.SecondShotPassThrough),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RowShift, ConfigurationModifier.NoRepeatedColumns3),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));


            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RepeatedColorLock, ConfigurationModifier.Sprouts),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RowShift, ConfigurationModifier.StaggeredBlockLock),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));


            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.SecondShotPassThrough, ConfigurationModifier.NoRepeatedColumns3),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));


            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RepeatedColorLock, ConfigurationModifier.StaggeredBlockLock),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));


            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.DoubleShot, ConfigurationModifier.ColumnFlip),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.Sprouts, ConfigurationModifier.StaggeredBlockLock),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            // Each of the eight modifiers used by the puzzles so far is marked
            // ConfigurationModifierAvailability.Random instead of being fixed through the
            // constructor, as the puzzle entries are.
            ConfigurationModifierSettings bossBattleTierOneModifiers = new ConfigurationModifierSettings();
            bossBattleTierOneModifiers.SetModifier(ConfigurationModifier.RepeatedColorLock, ConfigurationModifierAvailability.Random);
            bossBattleTierOneModifiers.SetModifier(ConfigurationModifier.Sprouts, ConfigurationModifierAvailability.Random);
            bossBattleTierOneModifiers.SetModifier(ConfigurationModifier.StaggeredBlockLock, ConfigurationModifierAvailability.Random);
            bossBattleTierOneModifiers.SetModifier(ConfigurationModifier.RowShift, ConfigurationModifierAvailability.Random);
            bossBattleTierOneModifiers.SetModifier(ConfigurationModifier.DoubleShot, ConfigurationModifierAvailability.Random);
            bossBattleTierOneModifiers.SetModifier(ConfigurationModifier.ColumnFlip, ConfigurationModifierAvailability.Random);
            bossBattleTierOneModifiers.SetModifier(ConfigurationModifier.SecondShotPassThrough, ConfigurationModifierAvailability.Random);
            bossBattleTierOneModifiers.SetModifier(ConfigurationModifier.NoRepeatedColumns3, ConfigurationModifierAvailability.Random);
            // Tier two repeats this same modifier pool and differs only in these six values: (0,
            // 0, 2, 2, 2, 2) instead of (0, 0, 1, 1, 1, 1).
            bossBattleTierOneModifiers.SetMinMaxRanges(0, 0, 1, 1, 1, 1);

            // Position 9. Local comes first in the player array and lines up with TheKing, which
            // comes first in the avatar array and is the avatar this world passes to its base
            // class. The three other seats are RobotHard. The time stat is the boss-battle one,
            // while the resets stat is the same puzzle stat that the puzzle entries use.
            configurations.Add(
                new BossBattleSettings(
                    bossBattleTierOneModifiers,
                    new AvatarType?[] { AvatarType.TheKing, AvatarType.SnowQueen, AvatarType.QueenOfHearts, AvatarType.JungleKing },
                    new PlayerType?[] { PlayerType.Local, PlayerType.RobotHard, PlayerType.RobotHard, PlayerType.RobotHard }, 0,
                                    BossOrientation.PassingHorizontal, 3, StatType.SecondsElapsedSinceFirstBlockShotInStoryModeBossBattleWorld12,
                                    StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12));

            // Positions 10 to 18 hold nine more two-modifier puzzles.
            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.ColumnFlip, ConfigurationModifier.SecondShotPassThrough),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RepeatedColorLock, ConfigurationModifier.DoubleShot),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.Sprouts, ConfigurationModifier.SecondShotPassThrough),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            // This pair, RowShift with DoubleShot, appears again at position 23. A change made to
            // one entry is not carried over to the other.
            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RowShift, ConfigurationModifier.DoubleShot),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.Sprouts, ConfigurationModifier.ColumnFlip),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RowShift, ConfigurationModifier.SecondShotPassThrough),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.Sprouts, ConfigurationModifier.DoubleShot),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.ColumnFlip, ConfigurationModifier.NoRepeatedColumns3),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RepeatedColorLock, ConfigurationModifier.SecondShotPassThrough),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            // Same eight Random modifiers as tier one; only the SetMinMaxRanges values differ.
            ConfigurationModifierSettings bossBattleTierTwoModifiers = new ConfigurationModifierSettings();
            bossBattleTierTwoModifiers.SetModifier(ConfigurationModifier.RepeatedColorLock, ConfigurationModifierAvailability.Random);
            bossBattleTierTwoModifiers.SetModifier(ConfigurationModifier.Sprouts, ConfigurationModifierAvailability.Random);
            bossBattleTierTwoModifiers.SetModifier(ConfigurationModifier.StaggeredBlockLock, ConfigurationModifierAvailability.Random);
            bossBattleTierTwoModifiers.SetModifier(ConfigurationModifier.RowShift, ConfigurationModifierAvailability.Random);
            bossBattleTierTwoModifiers.SetModifier(ConfigurationModifier.DoubleShot, ConfigurationModifierAvailability.Random);
            bossBattleTierTwoModifiers.SetModifier(ConfigurationModifier.ColumnFlip, ConfigurationModifierAvailability.Random);
            bossBattleTierTwoModifiers.SetModifier(ConfigurationModifier.SecondShotPassThrough, ConfigurationModifierAvailability.Random);
            bossBattleTierTwoModifiers.SetModifier(ConfigurationModifier.NoRepeatedColumns3, ConfigurationModifierAvailability.Random);
            bossBattleTierTwoModifiers.SetMinMaxRanges(0, 0, 2, 2, 2, 2);

            // Position 19. It differs from the tier-one entry only in its modifier settings and
            // the three opposing avatars. It keeps PassingHorizontal, the value 3 and both stat
            // types.
            configurations.Add(
                new BossBattleSettings(
                    bossBattleTierTwoModifiers,
                    new AvatarType?[] { AvatarType.TheKing, AvatarType.SausageKing, AvatarType.QueenBee, AvatarType.LichKing },
                    new PlayerType?[] { PlayerType.Local, PlayerType.RobotHard, PlayerType.RobotHard, PlayerType.RobotHard }, 0,
                                    BossOrientation.PassingHorizontal, 3, StatType.SecondsElapsedSinceFirstBlockShotInStoryModeBossBattleWorld12,
                                    StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12));

            // Positions 20 to 27. The first four entries, up to position 23, still combine two
            // modifiers each.
            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RepeatedColorLock, ConfigurationModifier.ColumnFlip),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.DoubleShot, ConfigurationModifier.SecondShotPassThrough),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.StaggeredBlockLock, ConfigurationModifier.ColumnFlip),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RowShift, ConfigurationModifier.DoubleShot),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            // From here through position 27, each puzzle combines three modifiers instead of two.
            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.ColumnFlip, ConfigurationModifier.DoubleShot,
                    ConfigurationModifier.RepeatedColorLock),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RowShift, ConfigurationModifier.RepeatedColorLock,
                    ConfigurationModifier.StaggeredBlockLock),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.RepeatedColorLock, ConfigurationModifier.DoubleShot,
                    ConfigurationModifier.SecondShotPassThrough),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            configurations.Add(new PuzzleLevelSettings(
                new ConfigurationModifierSettings(
                    ConfigurationModifier.Sprouts, ConfigurationModifier.SecondShotPassThrough,
                    ConfigurationModifier.ColumnFlip),
                StatType.SecondsElapsedSinceFirstBlockShotInStoryModePuzzleWorld12,
                StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12,
                StatType.DateWorld12Started, StatType.EasiestWorld12Puzzle,
                StatType.EasiestWorld12PuzzleAttempts, StatType.HardestWorld12Puzzle,
                StatType.HardestWorld12PuzzleAttempts));

            // This entry is built before the branch, so both orders add the same instance. Its
            // modifier settings are empty and its time stat is the infinipuzzle one, while resets
            // still go to the puzzle stat.
            MatchModeSettings infinipuzzleSettingsWithNoModifiers = new InfinipuzzleSettings(
                    new ConfigurationModifierSettings(), StatType.SecondsElapsedSinceFirstBlockShotInStoryModeInfinipuzzleWorld12,
                    StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12);

            // Tier three adds ShotBlockers, FloatingBlockers and Wildcards to the eight modifiers
            // of the earlier tiers, giving eleven, each marked Random.
            ConfigurationModifierSettings bossBattleTierThreeModifiers = new ConfigurationModifierSettings();
            bossBattleTierThreeModifiers.SetModifier(ConfigurationModifier.ShotBlockers, ConfigurationModifierAvailability.Random);
            bossBattleTierThreeModifiers.SetModifier(ConfigurationModifier.FloatingBlockers, ConfigurationModifierAvailability.Random);
            bossBattleTierThreeModifiers.SetModifier(ConfigurationModifier.Wildcards, ConfigurationModifierAvailability.Random);
            bossBattleTierThreeModifiers.SetModifier(ConfigurationModifier.RepeatedColorLock, ConfigurationModifierAvailability.Random);
            bossBattleTierThreeModifiers.SetModifier(ConfigurationModifier.Sprouts, ConfigurationModifierAvailability.Random);
            bossBattleTierThreeModifiers.SetModifier(ConfigurationModifier.StaggeredBlockLock, ConfigurationModifierAvailability.Random);
            bossBattleTierThreeModifiers.SetModifier(ConfigurationModifier.RowShift, ConfigurationModifierAvailability.Random);
            bossBattleTierThreeModifiers.SetModifier(ConfigurationModifier.DoubleShot, ConfigurationModifierAvailability.Random);
            bossBattleTierThreeModifiers.SetModifier(ConfigurationModifier.ColumnFlip, ConfigurationModifierAvailability.Random);
            bossBattleTierThreeModifiers.SetModifier(ConfigurationModifier.SecondShotPassThrough, ConfigurationModifierAvailability.Random);
            bossBattleTierThreeModifiers.SetModifier(ConfigurationModifier.NoRepeatedColumns3, ConfigurationModifierAvailability.Random);
            // Unlike both earlier tiers, the six range values here start at 1 instead of 0.
            bossBattleTierThreeModifiers.SetMinMaxRanges(1, 1, 2, 2, 3, 3);

            // This entry is also built before the branch. It switches orientation to
            // TransitioningUp and passes 5 where the earlier boss entries pass 3, with a third set
            // of opposing avatars.
            MatchModeSettings bossBattleTierThreeSettings = new BossBattleSettings(
                    bossBattleTierThreeModifiers,
                    new AvatarType?[] { AvatarType.TheKing, AvatarType.QueenOfTheNile, AvatarType.GoblinKing, AvatarType.SeaQueen },
                    new PlayerType?[] { PlayerType.Local, PlayerType.RobotHard, PlayerType.RobotHard, PlayerType.RobotHard }, 0,
                                    BossOrientation.TransitioningUp, 5, StatType.SecondsElapsedSinceFirstBlockShotInStoryModeBossBattleWorld12,
                                    StatType.ResetsBeforeSolvingInStoryModePuzzleWorld12);

            // This branch must follow the same flag as GetLevel29 and GetLevel30. When the flag is
            // true, level 1228 is the infinipuzzle, so the infinipuzzle settings go to position 28
            // and the boss settings to 29. When it is false, both orders flip. Changing one side
            // without the other leaves each final level's type disagreeing with the settings at
            // its position.
            if (gameServiceSettings.Level30IsPuzzleRace)
            {
                configurations.Add(infinipuzzleSettingsWithNoModifiers);
                configurations.Add(bossBattleTierThreeSettings);
            }
            else
            {
                configurations.Add(bossBattleTierThreeSettings);
                configurations.Add(infinipuzzleSettingsWithNoModifiers);
            }

            // The list always holds thirty entries, the same as the level count from GetLevels.
            return configurations;
        }
    }
}
