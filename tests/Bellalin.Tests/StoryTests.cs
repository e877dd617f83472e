using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Bellalin.Tests
{
    [Collection("Host")]
    public class StoryTests
    {
        /// <summary>
        /// A new player is put on the map at level 100, whose puzzle starts as the columns
        /// "", BBB, RB, BB, RR (top first) with the ship under the middle one: three blue from
        /// column 1, then blue 2, 3, 3, then red 2, 4, 4 empty the board.
        /// </summary>
        internal static readonly string[] SolveLevel100 =
        {
            "touch MoveShipLeft", "touch Fire", "touch Fire", "touch Fire",
            "touch MoveShipRight", "touch Fire", "touch MoveShipRight", "touch Fire", "touch Fire",
            "touch MoveShipLeft", "touch Fire", "touch MoveShipRight", "touch MoveShipRight", "touch Fire", "touch Fire",
        };

        [Fact]
        public void TheFirstLevelPlayedFromTheMapToItsWinIsSavedAsCleared()
        {
            string folder = HostRun.NewDataFolder();
            var commands = new List<string> { "frames 600", "touch SelectOption", "frames 70" };
            foreach (string input in SolveLevel100)
            {
                commands.Add(input);
                commands.Add("frames 30");
            }
            // Ready goes back to the map, which hops on to level 101 and starts it: that start
            // saves the profile.
            commands.AddRange(new[] { "frames 300", "screen", "touch SetReady", "frames 180", "screen", "quit" });

            string output = HostRun.Run(folder, commands.ToArray());

            int results = output.IndexOf("main: Configuring");
            Assert.True(results > 0, output);
            // The results show the level's slot with the player's card: rank and experience.
            Assert.Contains("ConfiguringPrefab(Clone)/SimulationPrefab(Clone)/Panel/ProfilePrefab(Clone)/ExperienceText: ", output.Substring(results));
            Assert.Contains("main: Playing", output.Substring(results));

            var profile = HostRun.SavedProfile(folder);
            Assert.True(profile.GetLevelStatus(100).IsCleared());
            Assert.False(profile.GetLevelStatus(101).IsCleared());
        }

        [Fact]
        public void TheBossLevelAfterLevel108IsRacedAgainstItsBossesThroughToTheResultsAndTheMap()
        {
            // Levels 100-108 cleared: the map selects 109, a boss battle, which Fire starts. The
            // player does not shoot, so a boss empties its board first.
            string folder = HostRun.NewDataFolder();
            HostRun.SaveStoryVictory(folder, Enumerable.Range(100, 9).ToArray());

            string[] screens = HostRun.Run(folder, "frames 600", "button Joy1-Fire", "frames 120", "button Joy1-Fire", "frames 300", "screen",
                "frames 3000", "screen", "button Joy1-Back", "frames 300", "screen", "quit").Split("> screen");

            Assert.Contains("match: PuzzleBossBattle", screens[1]);
            Assert.Contains("board 0: QueenOfTheNile, Local,", screens[1]);
            Assert.Contains("board 1: GoblinKing, RobotHard,", screens[1]);
            Assert.Contains("board 2: SeaQueen, RobotHard,", screens[1]);
            Assert.Contains("board 3: SausageKing, RobotHard,", screens[1]);
            // The results have a slot for each of the four boards.
            Assert.Contains("main: Configuring", screens[2]);
            Assert.Equal(4, Regex.Matches(screens[2], "SimulationPrefab\\(Clone\\)/Panel/ProfilePrefab\\(Clone\\)/LevelText").Count);
            Assert.Contains("main: Overworld", screens[3]);
            Assert.False(HostRun.SavedProfile(folder).GetLevelStatus(109).IsCleared());
        }
    }
}
