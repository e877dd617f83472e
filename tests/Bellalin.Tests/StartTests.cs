using System.IO;
using System.Linq;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;
using Dramelix.PlatformSpecific;
using UnityEngine;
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

            string[] screens = output.Split("> screen");
            Assert.Contains("main: Title", screens[1]);
            Assert.Contains("main: Overworld", screens[2]);
            Assert.Contains("OverworldPrefab(Clone)/Level 100/Label: 1", screens[2]);
        }

        [Fact]
        public void PlayerWithAStoryVictorySeesTheTitleMenu()
        {
            string folder = HostRun.NewDataFolder();
            SaveProfileWithStoryVictory(Path.Combine(folder, "persistent"));

            string output = HostRun.Run(folder, "frames 600", "screen");

            // The mobile entitlement offers the story, the arcade as a trial, and no hosting.
            Assert.Contains("main: Title", output);
            Assert.Matches("Menu/(StartStoryMode|TryStoryMode)/Label", output);
            Assert.Contains("Menu/FullArcadeArtifact/Label", output);
            Assert.Contains("Menu/Challenges/Label", output);
            Assert.Contains("Menu/ViewExtras/Label", output);
            Assert.DoesNotContain("Menu/MultiPlayerStart", output);
        }

        /// <summary>The platform's own fallback profile, given a story victory and saved as the game saves it.</summary>
        private static void SaveProfileWithStoryVictory(string folder)
        {
            Engine.Reset();
            Directory.CreateDirectory(folder);
            var services = PlatformServicesFactory.CreateFactory().CreatePlatformServices(folder, Path.Combine(folder, "cache"));
            var settings = new Settings(services.GameServiceSettings);
            var profiles = services.CreatePlayerProfileFactory(new Bellalin.Unity.Assets.Graphics.UnityPictureFactory(), settings);
            services.CreateSessionManager(null, null, new NetworkMessageFactory(), null, null, null, null, settings, null, null);
            bool saved = false;
            for (int frame = 0; frame < 600 && !saved; frame++)
            {
                Engine.RunFrame(1f / 60f);
                services.Update(Time.deltaTime);
                PlayerRepositoryBase.Instance.Update(Time.deltaTime);
                var profile = profiles.ProfileManager.PrimaryProfile;
                if (profile != null && profile.Stats.Get(StatType.TotalMatchVictoriesStoryLevel) == 0)
                {
                    profile.Stats.Set(StatType.TotalMatchVictoriesStoryLevel, 1);
                    profile.AttemptToSaveGame(() => saved = true, true);
                }
            }
            Assert.True(saved);
            Assert.NotEmpty(Directory.GetFiles(folder, "*.sav"));
        }
    }
}
