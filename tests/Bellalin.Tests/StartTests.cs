/*
 * Runs the host from fresh data folders and reads its screen dumps. A new player passes the title
 * on to the overworld at level 100. A player with a saved story victory stays on the title, which
 * shows the mobile entitlement's menu.
 */
using System.IO;
using Xunit;

namespace Bellalin.Tests
{
    [Collection("Host")]
    public class StartTests
    {
        [Fact]
        public void NewPlayerReachesTheTitleAndThenTheOverworld()
        {
            string output = HostRun.Run(HostRun.NewDataFolder(), "frames 200", "screen", "frames 280", "screen");

            // Element 0 holds the output from before the first dump, so element 1 is taken at 200
            // frames and element 2 at 480.
            string[] screens = output.Split("> screen");
            Assert.Contains("main: Title", screens[1]);
            Assert.Contains("main: Overworld", screens[2]);
            Assert.Contains("OverworldPrefab(Clone)/Level 100/Label: 1", screens[2]);
        }

        [Fact]
        public void PlayerWithAStoryVictorySeesTheTitleMenu()
        {
            string folder = HostRun.NewDataFolder();
            HostRun.SaveStoryVictory(folder);

            string output = HostRun.Run(folder, "frames 600", "screen");

            // The mobile entitlement offers the story, the arcade as a trial, and no hosting.
            Assert.Contains("main: Title", output);
            // A pattern is used because either story entry is accepted.
            Assert.Matches("Menu/(StartStoryMode|TryStoryMode)/Label", output);
            Assert.Contains("Menu/FullArcadeArtifact/Label", output);
            Assert.Contains("Menu/Challenges/Label", output);
            Assert.Contains("Menu/ViewExtras/Label", output);
            Assert.DoesNotContain("Menu/MultiPlayerStart", output);
        }
    }
}
