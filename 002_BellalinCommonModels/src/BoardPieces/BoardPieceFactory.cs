using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Pooling;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// Makes the ship and blocks of one player's board
    /// </summary>
    public class BoardPieceFactory : IBoardPieceFactory
    {
        /// <summary>
        /// Rows added before one more colour joins the random rows
        /// </summary>
        private const int RowsAddedBetweenNewColors = 10;

        /// <summary>
        /// One random row in this many gets a wildcard
        /// </summary>
        private const int RowsBetweenWildcards = 8;

        private readonly IPlayer player;
        private readonly IRandomHelperFactory randomHelperFactory;
        private readonly ISoundPlayer soundPlayer;
        private readonly ISettings settings;
        private readonly BlockTypeGenerator blockTypeGenerator;
        private readonly Queue<List<BlockType?>> pendingSegments;
        private int boardSeed;

        public BoardPieceFactory(IPlayer player, IRandomHelperFactory randomHelperFactory, ISoundPlayer soundPlayer, ISettings settings, BlockTypeGenerator blockTypeGenerator)
        {
            this.player = player;
            this.randomHelperFactory = randomHelperFactory;
            this.soundPlayer = soundPlayer;
            this.settings = settings;
            this.blockTypeGenerator = blockTypeGenerator;
            this.pendingSegments = new Queue<List<BlockType?>>();
            NewBoard(false);
        }

        /// <inheritdoc />
        public IShip CreateShip(IBoard board, int column, int row, int characterIndex, bool isThumbnail)
        {
            return new Ship(board, column, row, characterIndex, isThumbnail);
        }

        /// <inheritdoc />
        public List<IBoardPiece> CreateRow(IBoard board, int numberOfColumns, int rowsAdded, int row, bool isThumbnail, RubberBandingType rubberBanding)
        {
            var numberOfColors = settings.MatchModeSettings.StartingNumberOfColors + rowsAdded / RowsAddedBetweenNewColors;
            var wildcardColumn = -1;
            if (settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.Wildcards) &&
                board.RowAddsSinceLastWildcard >= RowsBetweenWildcards)
            {
                wildcardColumn = blockTypeGenerator.NextInt(numberOfColumns);
                board.RowAddsSinceLastWildcard = 0;
            }
            else
            {
                board.RowAddsSinceLastWildcard++;
            }

            var pieces = new List<IBoardPiece>(numberOfColumns);
            for (int column = 0; column < numberOfColumns; column++)
            {
                var blockType = column == wildcardColumn ? BlockType.Wildcard : blockTypeGenerator.Next(numberOfColors);
                pieces.Add(PoolManager.GetNewBlock(settings, player.Profile, column, row, board, board.ParticleContainer, blockType, false, false, false, isThumbnail, false));
            }

            return pieces;
        }

        /// <inheritdoc />
        public List<BlockType?>[] CreateStartingBoard(int numberOfColumns, int numberOfColors, int numberOfRows)
        {
            var columns = new List<BlockType?>[numberOfColumns];
            for (int column = 0; column < numberOfColumns; column++)
            {
                columns[column] = new List<BlockType?>(numberOfRows);
                for (int row = 0; row < numberOfRows; row++)
                    columns[column].Add(blockTypeGenerator.Next(numberOfColors));
            }

            return columns;
        }

        /// <inheritdoc />
        public List<BlockType?>[] CreateStartingBoardFromPuzzleData(PuzzleData puzzleData, int startingNumberOfRows, ref int[] targetedIndicies)
        {
            var columns = new List<BlockType?>[puzzleData.Columns.Length];
            for (int column = 0; column < columns.Length; column++)
                columns[column] = new List<BlockType?>(puzzleData.Columns[column]);

            if (puzzleData.TargetedIndices != null)
            {
                var count = puzzleData.RubberBandingRemovals.HasValue
                    ? Math.Min(puzzleData.RubberBandingRemovals.Value, puzzleData.TargetedIndices.Length)
                    : puzzleData.TargetedIndices.Length;
                targetedIndicies = new int[count];
                Array.Copy(puzzleData.TargetedIndices, targetedIndicies, count);
            }

            return columns;
        }

        /// <summary>
        /// Hands out the next row of an endless puzzle, one block per column.  A new puzzle is
        /// read when the rows of the last one have all been handed out; its rows come bottom row
        /// first, followed by a row of shot blockers that divides it from the next puzzle.
        /// </summary>
        public List<BlockType?> CreateNextPuzzleSegment(IPuzzleModeFactory puzzleModeFactory, PuzzleSettings puzzleSettings, ConfigurationModifierSettings configurationModifierSettings, int numberOfColumns, bool lastSegment, bool willContinueFurtherBeyondThis, ref byte blockTypeCollisionMask)
        {
            // Wildcards of a segment match every colour.
            blockTypeCollisionMask = 0;

            if (pendingSegments.Count == 0)
            {
                puzzleSettings.PuzzleId = puzzleModeFactory.GetNextPuzzleID(new RandomHelper(), puzzleSettings, configurationModifierSettings);
                puzzleSettings.AllPuzzleIds.Add(puzzleSettings.PuzzleId);
                var puzzle = puzzleModeFactory.GetPuzzle(puzzleSettings, configurationModifierSettings);

                // The puzzle's rows are handed out one a call, bottom row first, since each one
                // goes above the rows already on the board; rows with no block are skipped.
                for (int row = puzzle.NumberOfRows - 1; row >= 0; row--)
                {
                    var segment = new List<BlockType?>(numberOfColumns);
                    var hasBlock = false;
                    for (int column = 0; column < numberOfColumns; column++)
                    {
                        var blockType = column < puzzle.Columns.Length && row < puzzle.Columns[column].Count ? puzzle.Columns[column][row] : null;
                        hasBlock |= blockType != null;
                        segment.Add(blockType);
                    }

                    if (hasBlock)
                        pendingSegments.Enqueue(segment);
                }

                // A row of shot blockers divides this puzzle from the next one.
                if (willContinueFurtherBeyondThis && !lastSegment)
                {
                    var divider = new List<BlockType?>(numberOfColumns);
                    for (int column = 0; column < numberOfColumns; column++)
                        divider.Add(BlockType.ShotBlocker);
                    pendingSegments.Enqueue(divider);
                }
            }

            // A puzzle without blocks gives an empty row.
            if (pendingSegments.Count == 0)
                return new List<BlockType?>(new BlockType?[numberOfColumns]);

            return pendingSegments.Dequeue();
        }

        /// <inheritdoc />
        public bool ContainsPendingPuzzleRows()
        {
            return pendingSegments.Count > 0;
        }

        /// <inheritdoc />
        public void NewBoard(bool repeatRound)
        {
            if (!repeatRound)
                boardSeed = randomHelperFactory.GetNewRandomSeed();

            blockTypeGenerator.Reset(boardSeed);
            pendingSegments.Clear();
        }
    }
}
