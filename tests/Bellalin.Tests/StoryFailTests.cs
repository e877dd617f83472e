using System.Collections.Generic;
using Xunit;

namespace Bellalin.Tests
{
    [Collection("Host")]
    public class StoryFailTests
    {
        [Fact]
        public void AMismatchLosesLevel100WhichStartsAgainAndCanStillBeWon()
        {
            // Level 100 starts as "", BBB, RB, BB, RR (top first), the ship under column 2: blue
            // from column 2, then red from column 4 breaks the run. A bad shot is turned away
            // three times; the fourth is the losing shot, and the puzzle starts again.
            string folder = HostRun.NewDataFolder();
            var commands = new List<string> { "frames 600", "touch SelectOption", "frames 70", "touch Fire", "frames 30",
                "touch MoveShipRight", "frames 30", "touch MoveShipRight", "frames 30",
                "touch Fire", "frames 30", "touch Fire", "frames 30", "touch Fire", "frames 30", "touch Fire", "frames 300", "screen" };
            foreach (string input in StoryTests.SolveLevel100)
            {
                commands.Add(input);
                commands.Add("frames 30");
            }
            commands.AddRange(new[] { "frames 300", "screen", "touch SetReady", "frames 180", "quit" });

            string output = HostRun.Run(folder, commands.ToArray());

            int lost = output.IndexOf("main: ");
            Assert.True(lost > 0, output);
            Assert.StartsWith("main: Playing", output.Substring(lost));
            Assert.Contains("main: Configuring", output.Substring(lost));

            var profile = HostRun.SavedProfile(folder);
            Assert.True(profile.GetLevelStatus(100).IsCleared());
        }
    }
}
