/*
 * Checks that the level map view places each level and the player's avatar where the Overworld
 * model computes them. ShowMap resets the engine and builds a profile with levels 100 to 102
 * completed and 103 selected, then wraps it in an Overworld. It creates the named scene objects
 * that the view factory and map look up, then binds a LevelsView to the model. The test finds the
 * resulting children by name under the returned transform and compares their local positions with
 * the model's coordinates.
 */
using System;
using System.Reflection;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.PuzzleMode;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Utilities;
using Bellalin.Unity.Assets;
using Bellalin.Unity.Assets.AnimationManagement;
using Bellalin.Unity.Assets.Boards;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.PuzzleMode;
using UnityEngine;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so no other "Host" class can
    /// change the static Engine state while this one builds its scene.
    /// </summary>
    [Collection("Host")]
    public class LevelsViewTests
    {
        /// <summary>Answers every call with nothing, but the puzzle factory with another such object.</summary>
        public class Idle<T> : DispatchProxy
        {
            /// <summary>
            /// DispatchProxy.Create builds a type that implements interface T and routes every call
            /// on it to Invoke below, so T must be an interface.
            /// </summary>
            public static T Make() { return DispatchProxy.Create<T, Idle<T>>(); }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // Any method that returns the puzzle factory gets another such proxy instead of
                // null, so callers can go on calling into it and still get default answers.
                if (method.ReturnType == typeof(IPuzzleModeFactory))
                {
                    return Idle<IPuzzleModeFactory>.Make();
                }
                // Value types get their default (int gives 0, bool gives false). Reference types
                // get null, and so does void, whose result is ignored.
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        /// <summary>
        /// The map of a player whose first three levels are cleared, as the Overworld prefab shows
        /// it: the scene objects the map looks up by name, then the map view bound to the model.
        /// </summary>
        private static (Overworld, Transform) ShowMap()
        {
            // Reset runs before the resource root and data path are assigned on the next lines, so
            // those settings belong to this run.
            Engine.Reset();
            ModelSetup.UseGameResources();
            Engine.PersistentDataPath = ModelSetup.NewFolder();
            GameServiceSettings serviceSettings = ModelSetup.AndroidServiceSettings();
            var settings = new Settings(serviceSettings);
            // The enum value is cast to an index into MatchModesAvailable. The cast to
            // PuzzleAvatarSelector further down relies on this mode's avatar selector having that
            // type, and throws InvalidCastException otherwise.
            settings.MatchModeSettings = settings.MatchModesAvailable[(int)ModeType.StandardStoryPuzzle];
            var entitlements = ModelSetup.AndroidEntitlements();
            var profile = new NetworkProfile(new PlayerId(PlayerType.ANDROID_USER, 5ul, 0), "Player", new NullPlayerRepository(), settings, serviceSettings.PlatformServicesType, entitlements);
            // This marks ids 100, 101 and 102, three levels, as completed. Selecting 103 then
            // makes it the fourth level, which the test expects as CurrentLevel 3.
            for (int level = 100; level < 103; level++)
            {
                profile.PlayerSettings.MarkLevelAsCompleted(level, 60);
            }
            profile.SelectedLevelId = 103;
            var overworld = new Overworld(Idle<IVersus>.Make(), null, new SilentSoundPlayer(), profile, (PuzzleAvatarSelector)settings.MatchModeSettings.AvatarSelector, settings.PuzzleSettings, settings.MatchModeSettings, settings, new RandomHelper(), entitlements);

            new GameObject("Main Camera", typeof(Camera));
            new GameObject("LayoutManager", typeof(Camera), typeof(LayoutManager));
            new GameObject("ViewPoolRoot");
            new GameObject("ParticleContainerPrefab", typeof(BoardParticleContainerView));
            var animations = new GameObject("CharacterAnimationManager", typeof(CharacterAnimationView)).GetComponent<CharacterAnimationView>();
            // Enum.GetValues counts each defined AvatarType, giving one empty frame slot per
            // avatar type.
            animations.CharacterBaseFrames = new Sprite[Enum.GetValues(typeof(AvatarType)).Length];
            ViewFactory.Initialize();

            var map = new GameObject("Map", typeof(LevelsView));
            map.IsPlaceholder = true;
            var view = map.GetComponent<LevelsView>();
            // The prefab and the named scene objects above must exist before Initialize binds the
            // view to the overworld.
            view.LevelPrefab = Engine.NewPrefab("LevelPrefab", typeof(LevelView));
            view.Initialize(overworld);
            return (overworld, map.transform);
        }

        [Fact]
        public void EachLevelAndThePlayerStandWhereTheOverworldPutsThem()
        {
            var (overworld, map) = ShowMap();

            foreach (Level level in overworld.SelectedWorld.Levels)
            {
                // The model's Y grows the other way to the scene's, hence the negation. A level at
                // (2, 5) is expected at (2, -5, -1), one unit nearer than the avatar's depth of 0.
                var position = Overworld.GetPositionFor(level);
                Assert.Equal(new UnityEngine.Vector3(position.X, -position.Y, -1), map.Find("Level " + level.Id).localPosition);
            }

            Assert.Equal(3, overworld.CurrentLevel);
            var player = overworld.PlayerAvatar.AvatarPosition;
            // Index 3 is level 103, the selected one, so the avatar stands on its X.
            Assert.Equal(Overworld.GetPositionFor(overworld.SelectedWorld.Levels[3]).X, player.X);
            Assert.Equal(new UnityEngine.Vector3(player.X, -player.Y, 0), map.Find("Avatar").localPosition);
        }
    }
}
