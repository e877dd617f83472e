using System.Collections.Generic;
using System.IO;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Dramelix.PlatformSpecific;
using Dramelix.PlatformSpecific.Persistence;
using UnityEngine;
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
            foreach (string input in new[] {
                "touch MoveShipLeft", "touch Fire", "touch Fire", "touch Fire",
                "touch MoveShipRight", "touch Fire", "touch MoveShipRight", "touch Fire", "touch Fire",
                "touch MoveShipLeft", "touch Fire", "touch MoveShipRight", "touch MoveShipRight", "touch Fire", "touch Fire" })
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

            string saves = Path.Combine(folder, "persistent");
            Engine.Reset();
            IPlatformServices services = PlatformServicesFactory.CreateFactory().CreatePlatformServices(saves, Path.Combine(folder, "cache"));
            var repository = new AndroidPlayerRepository(services.GameServiceSettings, saves);
            var profile = new NetworkProfile(PlayerId.GetFakePlayerId(), string.Empty, repository, new Settings(services.GameServiceSettings), PlatformServicesType.GooglePlayGames, services.EntitlementManager);
            Assert.True(profile.GetLevelStatus(100).IsCleared());
        }
    }
}
