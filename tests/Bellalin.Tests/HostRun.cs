using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;
using Dramelix.PlatformSpecific;
using Dramelix.PlatformSpecific.Persistence;
using UnityEngine;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>Tests that start the game or touch its static state run one at a time.</summary>
    [CollectionDefinition("Host", DisableParallelization = true)]
    public class HostCollection
    {
    }

    /// <summary>Runs the host as a player would: a child process with commands on standard input.</summary>
    internal static class HostRun
    {
        public static string NewDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bellalin-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Saves in dataFolder the platform's own fallback profile, given a story victory and the
        /// story levels cleared (the map then selects the level after the last), as the game saves it.
        /// </summary>
        public static void SaveStoryVictory(string dataFolder, params int[] levelsCleared)
        {
            string folder = Path.Combine(dataFolder, "persistent");
            Engine.Reset();
            Directory.CreateDirectory(folder);
            var services = PlatformServicesFactory.CreateFactory().CreatePlatformServices(folder, Path.Combine(folder, "cache"));
            var settings = new Settings(services.GameServiceSettings);
            var profiles = services.CreatePlayerProfileFactory(new Bellalin.Unity.Assets.Graphics.UnityPictureFactory(), settings);
            services.CreateSessionManager(null, null, new NetworkMessageFactory(), null, null, null, null, settings, null, null);
            // A level's clear starts a save of its own; the changes made meanwhile are written by
            // the save after it, which a second forced save waits for.
            int saves = 0;
            bool saving = false;
            for (int frame = 0; frame < 600 && saves < 2; frame++)
            {
                Engine.RunFrame(1f / 60f);
                services.Update(Time.deltaTime);
                PlayerRepositoryBase.Instance.Update(Time.deltaTime);
                var profile = profiles.ProfileManager.PrimaryProfile;
                if (profile != null && profile.Stats.Get(StatType.TotalMatchVictoriesStoryLevel) == 0)
                {
                    profile.Stats.Set(StatType.TotalMatchVictoriesStoryLevel, 1);
                    foreach (int levelId in levelsCleared)
                    {
                        profile.SelectedWorld = levelId / 100 - 1;
                        profile.SelectedLevelId = levelId;
                        profile.MarkCurrentLevelAsCompleted(levelId, 0);
                        profile.SelectedLevelId = levelId + 1;
                    }

                    saving = true;
                    profile.AttemptToSaveGame(() => saves++, true);
                }
                else if (saves == 1 && saving)
                {
                    saving = false;
                    profile.AttemptToSaveGame(() => saves++, true);
                }
            }
            Assert.Equal(2, saves);
            Assert.NotEmpty(Directory.GetFiles(folder, "*.sav"));
        }

        /// <summary>The profile saved in dataFolder, read back by the platform's own repository.</summary>
        public static IPlayerProfile SavedProfile(string dataFolder)
        {
            string saves = Path.Combine(dataFolder, "persistent");
            Engine.Reset();
            IPlatformServices services = PlatformServicesFactory.CreateFactory().CreatePlatformServices(saves, Path.Combine(dataFolder, "cache"));
            var repository = new AndroidPlayerRepository(services.GameServiceSettings, saves);
            return new NetworkProfile(PlayerId.GetFakePlayerId(), string.Empty, repository, new Settings(services.GameServiceSettings), PlatformServicesType.GooglePlayGames, services.EntitlementManager);
        }

        public static string Run(string dataFolder, params string[] commands)
        {
            return RunIn(SourceFolder(), dataFolder, commands);
        }

        /// <summary>As Run, with the named player's Play Games account on the device (BELLALIN_ACCOUNT).</summary>
        public static string RunSignedIn(string dataFolder, string account, params string[] commands)
        {
            return RunIn(SourceFolder(), dataFolder, commands, account);
        }

        /// <summary>The host finds the game's resources above its working folder: the tests' source folder.</summary>
        private static string SourceFolder([CallerFilePath] string path = null)
        {
            return Path.GetDirectoryName(path);
        }

        private static string RunIn(string workingFolder, string dataFolder, string[] commands, string account = null)
        {
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Bellalin.Host.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = workingFolder,
            };
            start.Environment["BELLALIN_DATA"] = dataFolder;
            // The game's log goes to standard error, which must hold no script exception.
            start.Environment["BELLALIN_VERBOSE"] = "1";
            if (account != null)
            {
                start.Environment["BELLALIN_ACCOUNT"] = account;
            }
            using (var process = Process.Start(start))
            {
                process.StandardInput.Write(string.Join("\n", commands));
                process.StandardInput.Close();
                var errors = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, "host exited with " + process.ExitCode + ": " + errors.Result);
                Assert.DoesNotContain("Exception:", errors.Result);
                return output;
            }
        }
    }
}
