/*
 * Helpers for tests that build the models in-process. They provide Android service settings, the
 * Android entitlement manager, the location of the game's resource folder and fresh temporary data
 * folders. An ISoundPlayer that does nothing comes with them.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Dramelix.PlatformSpecific.Persistence;

namespace Bellalin.Tests
{
    /// <summary>
    /// The platform pieces the Android platform services hand the models, for tests that drive
    /// the models in-process.
    /// </summary>
    internal static class ModelSetup
    {
        /// <summary>
        /// The service settings Dramelix.PlatformSpecific.PlatformServices builds (free to play,
        /// two seconds between saves).
        /// </summary>
        public static GameServiceSettings AndroidServiceSettings()
        {
            // The arguments are purely positional, so their order must follow the constructor's
            // parameter order. A shifted value of the same type still compiles.
            return new GameServiceSettings(PlatformServicesType.GooglePlayGames, "Android", PlatformType.Android, false, false, false, false, false, true, false, false, true, ControllerId.None, false, true, true, false, false, true, true, false, false, false, false, false, false, false, false, false, true, false, false, false, 15, Bellalin.Common.Models.Network.Presence.PresenceDetailLevel.None, 0f, 0f, true, true, true, false, true, true, false, true, AntiAliasingType.MULTI_SAMPLE_FOUR, true, false, true, true, false, true, 1f, false, true, true, true, new Bellalin.Common.Models.Stats.ScoreboardType[] { Bellalin.Common.Models.Stats.ScoreboardType.SCORECHASE, Bellalin.Common.Models.Stats.ScoreboardType.Friends }, StringId.ACH_GPG, StringId.ACH_GC, StringId.ACH_APP, false, null, null, null, StringId.ACH_GUIDE_GPG, StringId.ACH_GUIDE_GC, false, true, false, true, false, 2, StringId.ENTITLEMENT_SETTINGS_MESSAGE_NEW_ANDROID);
        }

        public static EntitlementManager AndroidEntitlements()
        {
            // The type is found by name in the assembly that holds AndroidPlayerRepository. If the
            // name is not found, GetType returns null and CreateInstance throws.
            Type type = typeof(AndroidPlayerRepository).Assembly.GetType("Dramelix.PlatformSpecific.Entitlements.AndroidEntitlementManager");
            // Passing true lets Activator use a non-public parameterless constructor.
            return (EntitlementManager)Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// Points the Unity stand-in's Resources at the game's data (001_Bellalin/Resources).
        /// </summary>
        public static void UseGameResources([CallerFilePath] string sourceFile = null)
        {
            // CallerFilePath gives the calling source file's path, so the search starts in the
            // caller's folder and climbs parent by parent. If no folder has
            // 001_Bellalin/Resources, ResourceRoot is left unchanged.
            for (var folder = new DirectoryInfo(Path.GetDirectoryName(sourceFile)); folder != null; folder = folder.Parent)
            {
                string candidate = Path.Combine(folder.FullName, "001_Bellalin", "Resources");
                if (Directory.Exists(candidate))
                {
                    UnityEngine.Engine.ResourceRoot = candidate;
                    return;
                }
            }
        }

        public static string NewFolder()
        {
            // The "N" format gives 32 hex digits without dashes, so each call gets a new folder
            // under the temp path. Nothing here deletes it.
            string path = Path.Combine(Path.GetTempPath(), "bellalin-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// Plays nothing: the models only hand it the sounds to play.
    /// </summary>
    internal sealed class SilentSoundPlayer : ISoundPlayer
    {
        /// <summary>
        /// This reports the sound as played to every caller.
        /// </summary>
        public bool Play(SoundEffect sound) { return true; }
        public bool Play(SoundEffect sound, SoundSource source) { return true; }
        public void Play(Music music) { }
        public void TogglePause(bool isPaused) { }
        public void ChangeGameState(GameStateType newState, GameStateType oldState) { }
        public void LoadSoundGroup(GameStateType state) { }
        public void UnloadSoundGroup(GameStateType state) { }
    }
}
