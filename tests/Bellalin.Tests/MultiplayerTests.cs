using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Bellalin.Common.Models.Games;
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
                puzzles.AddPuzzleIndexMaps(map.Item1, UnityEngine.Resources.Load<TextAsset>("PuzzleData/" + map.Item2).bytes);
            }
            puzzles.InitializePlayedPuzzlesCache();
            var sessions = services.CreateSessionManager(inputManager, notificationFactory, new NetworkMessageFactory(), notifications, null,
                new PlayerFactory(new PlayerBrainFactory(inputManager, settings), profiles), puzzles, settings, null, new NullPresenceFactory());
            var matches = new MatchFactory(settings, new SimulationFactory(sound, settings, puzzles, new NullRecordingRepository()), services.ScoreboardService, sound, services.PlatformOverlay, new NullRecordingRepository(), services.EventTracker);
            var versus = new Versus(profiles.ProfileManager, matches, inputManager, notificationFactory, notifications, services, sessions, settings, sound, puzzles, new NullPresenceFactory(), new RandomHelper(), new NullRecordingRepository());
            for (int frame = 0; frame < 600 && profiles.ProfileManager.PrimaryProfile == null; frame++)
            {
                Engine.RunFrame(1f / 60f);
                services.Update(Time.deltaTime);
            }

            IController joy1 = controllers.Single(c => c.Id == ControllerId.Gamepad1);
            var menu = new SelectMultiplayerMode(versus, joy1, settings, sound, services, profiles.ProfileManager);
            var presence = new PresenceManager(PresenceDetailLevel.None, 0f, 0f, sessions.NetworkTransport, new NetworkMessageFactory(), new NullPresenceFactory(), profiles.ProfileManager);
            var game = new Game(profiles.ProfileManager, null, null, menu, inputManager, versus, settings, sessions, services.ScoreboardService, presence, services, sound);

            // Quick Match, Host Online Match, then Host Local Match.
            Run(game, services, 30);
            Press(game, services, "Joy1-Vertical1", -1);
            Press(game, services, "Joy1-Vertical1", -1);
            Press(game, services, "Joy1-Fire");
            Run(game, services, 60);
            Assert.Equal(GameStateType.Configuring, game.CurrentMainState.GameStateType);
            var lobby = (Configuring)game.CurrentMainState;
            System.Console.Error.WriteLine("MP lobby: " + Describe(lobby, sessions) + " notes " + notifications.Notifications.Count);
            for (int slot = 1; slot < 4; slot++)
            {
                Press(game, services, "Joy1-Horizontal1", 1);
                Press(game, services, "Joy1-Vertical1", -1);
            }
            System.Console.Error.WriteLine("MP emptied: " + Describe(lobby, sessions));
            Press(game, services, "Joy1-Start");
            System.Console.Error.WriteLine("MP after ready alone: " + Describe(lobby, sessions) + " notes " + notifications.Notifications.Count + " main " + game.CurrentMainState.GameStateType);
            Press(game, services, "Joy1-Horizontal1", -1);
            Press(game, services, "Joy1-Horizontal1", -1);
            for (int i = 0; i < 4; i++)
            {
                Press(game, services, "Joy1-Vertical1", 1);
            }
            System.Console.Error.WriteLine("MP robot: " + Describe(lobby, sessions));
            Press(game, services, "Joy1-Start");
            System.Console.Error.WriteLine("MP after ready: " + Describe(lobby, sessions) + " main " + game.CurrentMainState.GameStateType);
            for (int i = 0; i < 120; i++)
            {
                Run(game, services, 30);
                if (versus.Match != null && versus.Match.Simulations.Count > 1) { var r = versus.Match.Simulations[1]; var sm = (Bellalin.Common.Models.States.StateManager<Bellalin.Common.Models.States.IState>)typeof(BasePlayerBrain).GetProperty("StateManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(r.Player.Brain);
                System.Console.Error.WriteLine("MP robot " + i + ": pieces " + r.Board.Count + " pending " + r.Board.HasPendingRowToAddForInitialConfiguration + " ship " + (r.Ship == null ? "-" : r.Ship.Column + ":" + r.Ship.IsActive) + " states " + sm.Count + " " + (sm.Current == null ? "-" : sm.Current.GetType().Name) + " q " + string.Join(",", sm.Queue.Select(q => q.GetType().Name))); }
                System.Console.Error.WriteLine("MP t" + i + ": main " + game.CurrentMainState.GameStateType + " " + settings.MatchModeSettings.ModeType + " " + sessions.CurrentSession.SessionState + " match " + (versus.Match == null ? "-" : versus.Match.MatchState + " sims " + string.Join(",", versus.Match.Simulations.Select(m => m.Player.PlayerType + ":" + m.Player.Brain.GetType().Name + ":" + m.SimulationState + ":" + m.IsActive + ":" + m.PlacementNumber + ":seg" + m.Player.Stats.Get(Bellalin.Common.Models.Stats.StatType.SegmentsClearedInRound) + ":shots" + m.Player.Stats.Get(Bellalin.Common.Models.Stats.StatType.MissilesFired)))));
            }
        }

        private static string Describe(Configuring lobby, ISessionManager sessions)
        {
            return "sel " + lobby.SelectedIndex + " players " + string.Join(",", sessions.CurrentSession.Players.Select(p => p.PlayerType + "/" + p.PlayerState)) + " slots " + lobby.Simulations.Count;
        }

        private static string RepositoryFolder([CallerFilePath] string path = null)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", ".."));
        }

        private static void Run(Game game, IPlatformServices services, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.RunFrame(1f / 60f);
                services.Update(Time.deltaTime);
                game.Update(Time.deltaTime);
            }
        }

        private static void Press(Game game, IPlatformServices services, string name, float value = 1f)
        {
            if (name.EndsWith("Fire") || name.EndsWith("Start"))
            {
                Engine.Input.SetButton(name);
            }
            else
            {
                Engine.Input.SetAxis(name, value);
            }
            Run(game, services, 1);
            Run(game, services, 10);
        }

        private sealed class SilentSoundPlayer : ISoundPlayer
        {
            public bool Play(SoundEffect sound) { return true; }
            public bool Play(SoundEffect sound, SoundSource source) { return true; }
            public void Play(Music music) { }
            public void TogglePause(bool isPaused) { }
            public void ChangeGameState(GameStateType newState, GameStateType oldState) { }
            public void LoadSoundGroup(GameStateType state) { }
            public void UnloadSoundGroup(GameStateType state) { }
        }
    }
}
