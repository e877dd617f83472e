/*
 * Plays a full local versus match in-process. It assembles the Android platform services,
 * controllers, profiles, puzzle factory, sessions, matches and Versus by hand, waits for the
 * primary profile, then walks a Game through the multiplayer menu and lobby with gamepad input.
 * Run advances the engine, the services and the game together, one 1/60 s frame at a time. Press
 * sets one button or axis and then runs 31 frames, so the states settle before the next input or
 * assertion. When the match is over, the Configuring state's simulations carry the placements that
 * are checked.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Bellalin.Common.Models.DancingAvatars;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Brains;
using Bellalin.Common.Models.Replays;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Utilities;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.PuzzleMode;
using Dramelix.PlatformSpecific;
using UnityEngine;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>
    /// Versus against the computer on the Android platform: the local lobby reached from the
    /// multiplayer menu's "Host Local Match", the second slot turned into a computer player, the
    /// match played by the real states, and the placements it ends with.
    /// </summary>
    [Collection("Host")]
    public class MultiplayerTests
    {
        [Fact]
        public void MatchAgainstAComputerPlayerEndsWithPlacements()
        {
            string folder = HostRun.NewDataFolder();
            Engine.Reset();
            // The resource root comes from the repository folder found from this file's path.
            Engine.ResourceRoot = Path.Combine(RepositoryFolder(), "001_Bellalin", "Resources");
            Engine.PersistentDataPath = Path.Combine(folder, "persistent");
            Engine.TemporaryCachePath = Path.Combine(folder, "cache");
            var services = PlatformServicesFactory.CreateFactory().CreatePlatformServices(Path.Combine(folder, "persistent"), Path.Combine(folder, "cache"));
            var settings = new Settings(services.GameServiceSettings);
            var sound = new SilentSoundPlayer();
            var controllers = services.CreateControllers(new UnityControllerFactory()).ToList();
            var inputManager = new InputManager(controllers);
            var profiles = services.CreatePlayerProfileFactory(new Bellalin.Unity.Assets.Graphics.UnityPictureFactory(), settings);
            var notifications = new NotificationManager();
            var notificationFactory = new NotificationFactory(settings);
            var puzzleLoader = new PuzzleLoader();
            var puzzles = new PuzzleModeFactory(puzzleLoader.Load, puzzleLoader);
            foreach (var map in new[] { (PuzzleFormat.Story, "StoryMainData"), (PuzzleFormat.StoryInfinipuzzle, "StoryInfinipuzzleData"), (PuzzleFormat.Practice, "DifficultPracticePuzzlesData"), (PuzzleFormat.Freeplay, "InfinipuzzleData"), (PuzzleFormat.Matchup, "MultiplayerData"), (PuzzleFormat.TugOfWar, "TugOfWarData") })
            {
                // Each puzzle format gets the bytes of its PuzzleData asset. If an asset is
                // missing, Load returns null and reading .bytes throws.
                puzzles.AddPuzzleIndexMaps(map.Item1, UnityEngine.Resources.Load<TextAsset>("PuzzleData/" + map.Item2).bytes);
            }
            // This is called once all six index maps have been added.
            puzzles.InitializePlayedPuzzlesCache();
            var sessions = services.CreateSessionManager(inputManager, notificationFactory, new NetworkMessageFactory(), notifications, null,
                new PlayerFactory(new PlayerBrainFactory(inputManager, settings), profiles), puzzles, settings, null, new NullPresenceFactory());
            var matches = new MatchFactory(settings, new SimulationFactory(sound, settings, puzzles, new NullRecordingRepository()), services.ScoreboardService, sound, services.PlatformOverlay, new NullRecordingRepository(), services.EventTracker);
            var versus = new Versus(profiles.ProfileManager, matches, inputManager, notificationFactory, notifications, services, sessions, settings, sound, puzzles, new NullPresenceFactory(), new RandomHelper(), new NullRecordingRepository());
            // The loop waits up to 600 frames, ten simulated seconds, for the primary profile.
            // Nothing asserts that it arrived, so a missing profile only shows later in the test.
            for (int frame = 0; frame < 600 && profiles.ProfileManager.PrimaryProfile == null; frame++)
            {
                Engine.RunFrame(1f / 60f);
                services.Update(Time.deltaTime);
            }

            // Single throws unless exactly one controller is Gamepad1, the pad whose Joy1 inputs
            // Press drives.
            IController joy1 = controllers.Single(c => c.Id == ControllerId.Gamepad1);
            var menu = new SelectMultiplayerMode(versus, joy1, settings, sound, services, profiles.ProfileManager);
            var presence = new PresenceManager(PresenceDetailLevel.None, 0f, 0f, sessions.NetworkTransport, new NetworkMessageFactory(), new NullPresenceFactory(), profiles.ProfileManager);
            var game = new Game(profiles.ProfileManager, null, null, menu, inputManager, versus, settings, sessions, services.ScoreboardService, presence, services, sound);

            // Quick Match, Host Online Match, then Host Local Match: the lobby, with the host in
            // the first seat and the computer players of the profile's defaults in the others.
            Run(game, services, 30);
            Press(game, services, "Joy1-Vertical1", -1);
            Press(game, services, "Joy1-Vertical1", -1);
            Press(game, services, "Joy1-Fire");
            Run(game, services, 60);
            Assert.Equal(GameStateType.Configuring, game.CurrentMainState.GameStateType);
            // The list is kept as a reference, and the assertions below read it after the lobby
            // presses have changed the seats.
            List<IPlayer> seats = sessions.CurrentSession.Players;

            // Every other seat emptied: Ready alone only tells the host there are not enough players.
            for (int slot = 1; slot < 4; slot++)
            {
                Press(game, services, "Joy1-Horizontal1", 1);
                Press(game, services, "Joy1-Vertical1", -1);
            }
            Press(game, services, "Joy1-Start");
            // Single also checks that starting raised exactly one notification.
            Assert.Equal(NotificationType.NotEnoughPlayers, notifications.Notifications.Single().NotificationType);
            Assert.Equal(PlayerState.Waiting, seats[0].PlayerState);

            // Another avatar (picked while no other seat holds one), the second seat cycled up to
            // a hard computer player, the Battle mode.
            AvatarType avatar = seats[0].AvatarType;
            Press(game, services, "Joy1-Change");
            Press(game, services, "Joy1-Horizontal1", 1);
            Press(game, services, "Joy1-Change");
            Press(game, services, "Joy1-Horizontal1", -1);
            Press(game, services, "Joy1-Horizontal1", -1);
            for (int i = 0; i < 4; i++)
            {
                // Four steps up cycle the second seat's player type until it reaches the hard
                // computer player.
                Press(game, services, "Joy1-Vertical1", 1);
            }
            // Settings opens the mode choice, and Fire with two lefts change the mode. Back closes
            // it, and the assertion reads the result as ModeType.Freeplay.
            Press(game, services, "Joy1-Settings");
            Press(game, services, "Joy1-Fire");
            Press(game, services, "Joy1-Horizontal1", -1);
            Press(game, services, "Joy1-Horizontal1", -1);
            Press(game, services, "Joy1-Back");
            // Assert.Equal compares the array with the projected sequence element by element.
            Assert.Equal(new[] { PlayerType.Local, PlayerType.RobotHard, PlayerType.None, PlayerType.None }, seats.Select(p => p.PlayerType));
            Assert.NotEqual(avatar, seats[0].AvatarType);
            Assert.Equal(ModeType.Freeplay, settings.MatchModeSettings.ModeType);

            // Ready starts the match; the idle host loses every round to the computer's board.
            Press(game, services, "Joy1-Start");
            Run(game, services, 60);
            Assert.Equal(GameStateType.Playing, game.CurrentMainState.GameStateType);
            // Simulation 1 belongs to the second seat, whose brain must be the pathing AI.
            Assert.IsType<AIPathingBrain>(versus.Match.Simulations[1].Player.Brain);
            // The loop allows up to 600 × 60 frames, ten simulated minutes, and stops once the
            // state leaves Playing.
            for (int i = 0; i < 600 && game.CurrentMainState.GameStateType == GameStateType.Playing; i++)
            {
                Run(game, services, 60);
            }

            // The cast throws InvalidCastException if the match ended in any state other than
            // Configuring.
            var results = (Configuring)game.CurrentMainState;
            var slots = results.Simulations.Cast<SimulationToConfigure>().ToList();
            Assert.Equal(PedestalType.Second, slots[0].PedestalType);
            // With only two players in the match, second place is also last place.
            Assert.True(slots[0].IsLastPlace);
            Assert.Equal(PedestalType.First, slots[1].PedestalType);
            // The empty third seat gets no pedestal.
            Assert.Null(slots[2].PedestalType);
        }

        private static string RepositoryFolder([CallerFilePath] string path = null)
        {
            // CallerFilePath is this file's path. Two folders up from its folder is the folder
            // that holds 001_Bellalin.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", ".."));
        }

        private static void Run(Game game, IPlatformServices services, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                // The engine frame runs first so Time.deltaTime holds this frame's step when the
                // services and the game read it.
                Engine.RunFrame(1f / 60f);
                services.Update(Time.deltaTime);
                game.Update(Time.deltaTime);
            }
        }

        /// <summary>Holds a button, or pushes an axis, of the Android gamepad for one frame; then waits half a second.</summary>
        private static void Press(Game game, IPlatformServices services, string name, float value = 1f)
        {
            // A name without "Horizontal" or "Vertical" is treated as a button. Axes take the
            // given value, 1 by default, or -1 for down or left.
            if (!name.Contains("Horizontal") && !name.Contains("Vertical"))
            {
                Engine.Input.SetButton(name);
            }
            else
            {
                Engine.Input.SetAxis(name, value);
            }
            // 31 frames at 1/60 s is about half a second (31 / 60 ≈ 0.52 s).
            Run(game, services, 31);
        }
    }
}
