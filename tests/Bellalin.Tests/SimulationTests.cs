using System.Collections.Generic;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Brains;
using Bellalin.Common.Models.Simulations;
using Xunit;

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

    /// <summary>
    /// Whole story boards played by a brain, frame by frame as Match plays them.
    /// </summary>
    [Collection("Boards")]
    public class SimulationTests
    {
        /// <summary>
        /// Story puzzle 0 (AllPuzzles0: BBRBR / BBBBR / BBRRR, T 0 0 0 2 3 4). The free-to-play
        /// board takes the six listed shots for the player; the brain shoots the rest.
        /// </summary>
        [Fact]
        public void AScriptedPlayerClearsTheFirstStoryPuzzle()
        {
            var board = StoryBoard.FromStoryData(0, PlayerType.Local, (settings, player) => new ScriptedBrain(player, new[] { 1, 1, 1, 3, 3, 2, 2, 4, 4 }));
            Assert.True(board.RunUntil(() => !board.Simulation.Board.HasPendingRowToAddForInitialConfiguration, 60));
            Assert.Equal(new[] { "", "BBB", "RB", "BB", "RR" }, board.Columns());

            Assert.True(board.RunUntil(() => board.WasEmptied, 30));
            Assert.Equal(0, ((ScriptedBrain)board.Player.Brain).ShotsLeft);
            Assert.Equal(3, board.Matches);
            Assert.Equal(0, board.Mismatches);
            Assert.True(board.Simulation.Board.IsEmpty);

            // The match marks the winner, whose ship dances and lands back where it stood.
            var ship = board.Simulation.Ship;
            float y = ship.Y;
            board.Simulation.MarkAsVictor(true, false);
            Assert.True(board.RunUntil(() => !ship.IsDancing, 10));
            Assert.Equal(y, ship.Y);
        }

        /// <summary>
        /// The bottom row offers one block of each colour; only column 0 holds three of a colour.
        /// </summary>
        [Fact]
        public void AMismatchWithAMistakeToSpareLeavesTheShipFreeToMoveAndFire()
        {
            // Blue from the bottom of column 0, then red from column 1: a mismatch, one mistake left.
            var board = StoryBoard.LaidOut(1, PlayerType.Local, (settings, player) => new ScriptedBrain(player, new int[0]), "RB", "RB", "BR");
            Assert.True(board.ShootAt(0));
            Assert.True(board.ShootAt(1));
            Assert.Equal(1, board.Mismatches);

            // Once the broken pattern has played out the ship moves back and fires again.
            board.Run(3);
            Assert.True(board.ShootAt(0));
            Assert.Equal(0, board.Simulation.Ship.Column);
        }

        [Fact]
        public void TheRobotBrainFindsTheOnlyTripletOnTheBoard()
        {
            var board = StoryBoard.LaidOut(PlayerType.RobotMedium, (settings, player) => new PlayerBrainFactory(null, settings).Create(player), "RYBGP", "RGPYB", "RBYGP");
            Assert.IsType<AIPathingBrain>(board.Player.Brain);

            Assert.True(board.RunUntil(() => board.Matches + board.Mismatches > 0, 60));
            Assert.Equal(1, board.Matches);
            Assert.Equal(0, board.Mismatches);
            Assert.Equal(new[] { "", "YGB", "BPY", "GYG", "PBP" }, board.Columns());
        }
    }
}
