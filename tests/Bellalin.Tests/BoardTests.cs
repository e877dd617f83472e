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
        public void ABadShotIsTurnedAwayThreeTimesThenMismatchesAndAddsARow()
        {
            var board = StoryBoard.LaidOut("YBBRY", "RBRYB", "RRYBB");
            board.ShootAt(0);

            for (int i = 0; i < 3; i++)
            {
                board.ShootAt(2);
                Assert.Equal(new[] { "YR", "BBR", "BRY", "RYB", "YBB" }, board.Columns());
                Assert.Equal(0, board.Mismatches);
            }

            // The fourth takes the block and breaks the pattern, which puts a row of new blocks
            // on top of the board.
            board.ShootAt(2);
            string[] expected = { "YR", "BBR", "BR", "RYB", "YBB" };
            string[] columns = board.Columns();
            for (int column = 0; column < expected.Length; column++)
            {
                Assert.Equal(expected[column].Length + 1, columns[column].Length);
                Assert.EndsWith(expected[column], columns[column]);
            }
            Assert.Equal(1, board.Mismatches);
            Assert.Equal(0, board.Matches);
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
