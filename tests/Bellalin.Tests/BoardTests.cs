using Bellalin.Common.Models.Simulations;
using Xunit;

namespace Bellalin.Tests
{
    /// <summary>
    /// Shots and moves on boards laid out in the puzzle format (rows top first), played through
    /// the story simulation. Columns() lists each column's blocks top first; the ship shoots up
    /// into the lowest one. Board pieces come from static pools, so the board tests run one at a
    /// time.
    /// </summary>
    [Collection("Boards")]
    public class BoardTests
    {
        [Fact]
        public void AShotTakesOnlyTheLowestBlockOfTheShipsColumnAndThreeOfAColourMakeAMatch()
        {
            var board = StoryBoard.LaidOut("YBBRY", "RBRYB", "RRYBB");
            Assert.Equal(new[] { "YRR", "BBR", "BRY", "RYB", "YBB" }, board.Columns());
            Assert.Equal(2, board.Simulation.Ship.Column);

            // Moving shoots nothing; the board counts the columns the ship travelled to each shot.
            Assert.True(board.Simulation.MoveLeft(false, board.Players));
            Assert.True(board.Simulation.MoveLeft(false, board.Players));
            Assert.False(board.Simulation.MoveLeft(false, board.Players));
            Assert.Equal(new[] { "YRR", "BBR", "BRY", "RYB", "YBB" }, board.Columns());

            Assert.True(board.ShootAt(0));
            Assert.Equal(new[] { "YR", "BBR", "BRY", "RYB", "YBB" }, board.Columns());
            Assert.True(board.ShootAt(0));
            Assert.Equal(new[] { "Y", "BBR", "BRY", "RYB", "YBB" }, board.Columns());
            Assert.Equal(0, board.Matches);

            Assert.True(board.ShootAt(1));
            Assert.Equal(new[] { "Y", "BB", "BRY", "RYB", "YBB" }, board.Columns());
            Assert.Equal(1, board.Matches);
            Assert.Equal(0, board.Mismatches);
            Assert.Equal(3, board.Simulation.Board.HorizontalMovements);
            Assert.False(board.WasEmptied);
        }

        [Fact]
        public void ABadShotIsTurnedAwayThreeTimesThenMismatchesAndTheStoryPuzzleStartsAgain()
        {
            var board = StoryBoard.LaidOut("YBBRY", "RBRYB", "RRYBB");
            bool defeated = false;
            board.Simulation.Defeated += (sender, e) => defeated = true; // as Match listens
            board.ShootAt(0);

            for (int i = 0; i < 3; i++)
            {
                board.ShootAt(2);
                Assert.Equal(new[] { "YR", "BBR", "BRY", "RYB", "YBB" }, board.Columns());
                Assert.Equal(0, board.Mismatches);
            }

            // The fourth breaks the pattern: a story puzzle allows no mistake, so the slow losing
            // shot follows the block off the board and defeats the board when it lands.
            board.ShootAt(2);
            Assert.Equal(1, board.Mismatches);
            Assert.Equal(0, board.Matches);
            Assert.True(board.RunUntil(() => defeated, 1f));
            Assert.Equal(SimulationState.Respawning, board.Simulation.SimulationState);
            // The level stays open: the puzzle starts again as it was laid out.
            Assert.True(board.RunUntil(() => board.Simulation.SimulationState == SimulationState.Playing, 5f));
            board.Run(1f);
            Assert.Equal(new[] { "YRR", "BBR", "BRY", "RYB", "YBB" }, board.Columns());
            Assert.True(board.ShootAt(0));
            Assert.Equal(new[] { "YR", "BBR", "BRY", "RYB", "YBB" }, board.Columns());
        }

        [Fact]
        public void AShotBlockerHoldsUntilNoBlockIsLeftAtOrBelowItsRow()
        {
            var board = StoryBoard.LaidOut("RRRYY", "BBBSY");
            Assert.Equal(new[] { "RB", "RB", "RB", "YS", "YY" }, board.Columns());

            board.ShootAt(3);
            Assert.Equal(new[] { "RB", "RB", "RB", "YS", "YY" }, board.Columns());

            board.ShootAt(0);
            board.ShootAt(1);
            board.ShootAt(2);
            Assert.Equal(1, board.Matches);
            Assert.Equal(new[] { "R", "R", "R", "YS", "YY" }, board.Columns());

            // The last block at the blocker's row goes, and the blocker with it.
            board.ShootAt(4);
            Assert.Equal(new[] { "R", "R", "R", "Y", "Y" }, board.Columns());
            board.ShootAt(3);
            Assert.Equal(new[] { "R", "R", "R", "", "Y" }, board.Columns());
            Assert.Equal(0, board.Mismatches);
        }
    }
}
