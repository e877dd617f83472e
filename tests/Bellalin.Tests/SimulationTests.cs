using System;
using System.Collections.Generic;
using System.Linq;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.PuzzleMode;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Brains;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Replays;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Unity.Assets.PuzzleMode;
using Xunit;
using Xunit.Abstractions;

namespace Bellalin.Tests
{
    /// <summary>
    /// Shoots the columns it is given, one after another, each once the last shot has landed.
    /// </summary>
    internal sealed class ScriptedBrain : BasePlayerBrain
    {
        private readonly Queue<int> columns;

        public ScriptedBrain(IPlayer player, IEnumerable<int> columns) : base(player)
        {
            this.columns = new Queue<int>(columns);
        }

        public int ShotsLeft { get { return columns.Count; } }

        public override void SetSimulation(ISimulation simulation, int? position)
        {
            Simulation = simulation;
            if (Simulation.Ship == null || !Simulation.Ship.IsActive)
            {
                Simulation.AddShip(position.HasValue ? position.Value : -1);
            }
        }

        public override void Think(float elapsedTime)
        {
            if (Simulation.SimulationState != SimulationState.Playing || Simulation.Board.HasPendingRowToAddForInitialConfiguration)
            {
                return;
            }

            StateManager.Update(elapsedTime);
            if (StateManager.Count == 0 && !Simulation.Board.HasMissiles && columns.Count > 0)
            {
                EnqueueSeekAndDestroy(columns.Dequeue(), Simulation.Board.NumberOfColumns, true, false, false, false);
            }
        }
    }

    public class SimulationTests
    {
        private readonly ITestOutputHelper output;

        public SimulationTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        internal static ISimulation StartStoryPuzzle(int puzzleId, Func<IPlayer, IPlayerBrain> createBrain, out IPlayer player)
        {
            ModelSetup.UseGameResources();
            GameServiceSettings serviceSettings = ModelSetup.AndroidServiceSettings();
            var settings = new Settings(serviceSettings);
            settings.MatchModeSettings = settings.MatchModesAvailable[(int)ModeType.StandardStoryPuzzle];
            // What the Overworld sets when the first level of the first (trial) world starts.
            World world = Overworld.GetWorld(serviceSettings, 0, true);
            ((PuzzleAvatarSelector)settings.MatchModeSettings.AvatarSelector).CurrentWorld = world;
            settings.PuzzleSettings.SelectedWorld = world;
            settings.PuzzleSettings.SelectedLevelIndex = puzzleId;
            settings.PuzzleSettings.PuzzleFormat = PuzzleFormat.Story;
            settings.PuzzleSettings.PuzzleId = puzzleId;

            var loader = new PuzzleLoader();
            var puzzles = new PuzzleModeFactory(loader.Load, loader);
            puzzles.AddPuzzleIndexMaps(PuzzleFormat.Story, UnityEngine.Resources.Load<UnityEngine.TextAsset>("PuzzleData/StoryMainData").bytes);
            puzzles.InitializePlayedPuzzlesCache();

            var profile = new NetworkProfile(new PlayerId(PlayerType.ANDROID_USER, 5ul, 0), "Player", new NullPlayerRepository(), settings, serviceSettings.PlatformServicesType, ModelSetup.AndroidEntitlements());
            player = new Player(profile, PlayerType.Local, null, createBrain, type => null);
            ISimulation simulation = new SimulationFactory(new SilentSoundPlayer(), settings, puzzles, new NullRecordingRepository()).Create(player, 0f, null, false, 0, false, 0);
            simulation.Setup();
            simulation.Start(new List<IPlayer> { player });
            return simulation;
        }

        internal static string Show(ISimulation simulation)
        {
            var lines = new List<string>();
            var columns = simulation.Board.Columns;
            int rows = columns.Max(c => c.Count == 0 ? 0 : c.Max(b => b.Row) + 1);
            for (int row = 0; row < rows; row++)
            {
                lines.Add(new string(columns.Select(c => { var b = c.FirstOrDefault(x => x.Row == row); return b == null ? '.' : b.BlockType.ToString()[0]; }).ToArray()));
            }
            return string.Join("\n", lines);
        }

        [Fact]
        public void Explore()
        {
            IPlayer player;
            var shots = new[] { 1, 1, 1, 3, 3, 2, 2, 4, 4 };
            ISimulation simulation = StartStoryPuzzle(0, p => new ScriptedBrain(p, shots), out player);
            bool emptied = false;
            simulation.Emptied += (s, e) => { emptied = true; output.WriteLine("EMPTIED " + string.Join(" | ", simulation.Board.Columns.Select(c => string.Join(",", c.Select(b => b.BlockType + "@" + b.Row + (b.IsActive ? "" : "!inactive") + (b.IsAlive ? "" : "!dead")))))); };
            var players = new List<IPlayer> { player };
            output.WriteLine(simulation.SimulationState + "\n" + Show(simulation));
            for (int frame = 0; frame < 60 * 60 && !emptied; frame++)
            {
                player.Brain.Think(1 / 60f);
                simulation.Update(1 / 60f, players);
                if (frame % 60 == 0 && frame > 1100) output.WriteLine(frame + " " + simulation.SimulationState + " left " + ((ScriptedBrain)player.Brain).ShotsLeft + " pending " + simulation.Board.HasPendingRowToAddForInitialConfiguration + " adding " + simulation.Board.IsAddingRows + " pieces " + simulation.Board.Pieces.Count + " ship " + simulation.Ship.Column + "\n" + Show(simulation));
            }
            output.WriteLine("emptied " + emptied + " " + simulation.SimulationState + "\n" + Show(simulation));
        }
    }
}
