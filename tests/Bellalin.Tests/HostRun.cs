using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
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

        public static string Run(string dataFolder, params string[] commands)
        {
            return RunIn(SourceFolder(), dataFolder, commands);
        }

        /// <summary>The host finds the game's resources above its working folder: the tests' source folder.</summary>
        private static string SourceFolder([CallerFilePath] string path = null)
        {
            return Path.GetDirectoryName(path);
        }

        private static string RunIn(string workingFolder, string dataFolder, string[] commands)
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
            using (var process = Process.Start(start))
            {
                process.StandardInput.Write(string.Join("\n", commands));
                process.StandardInput.Close();
                var errors = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, "host exited with " + process.ExitCode + ": " + errors.Result);
                return output;
            }
        }
    }
}
