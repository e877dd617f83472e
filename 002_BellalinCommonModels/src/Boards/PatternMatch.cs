using System;
using System.Collections.Generic;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// The triplet a player is building: the blocks shot so far and the colour they set.  A
    /// wildcard fits any colour; the first coloured block fixes the colour of the triplet.
    /// </summary>
    public class PatternMatch
    {
        /// <summary>
        /// Number of blocks in a complete pattern
        /// </summary>
        public const int PatternLength = 3;

        /// <summary>
        /// The colours a pattern can be made of
        /// </summary>
        public static readonly BlockType[] Colors = { BlockType.Red, BlockType.Blue, BlockType.Yellow, BlockType.Green, BlockType.Purple };

        private readonly IBoard board;
        private readonly bool isForSimulation;
        private readonly IShip ship;
        private readonly SimulationStalemate simulationStalemate;
        private readonly RandomHelper randomHelper;

        /// <summary>
        /// Fires when the pattern has been collected off the board
        /// </summary>
        public event EventHandler<EventArgs> Collected;

        /// <summary>
        /// Creates an empty pattern for a board
        /// </summary>
        /// <param name="isForSimulation">False for a pattern used only to test moves</param>
        public PatternMatch(IBoard board, bool isForSimulation, IShip ship, SimulationStalemate simulationStalemate, RandomHelper randomHelper)
        {
            this.board = board;
            this.isForSimulation = isForSimulation;
            this.ship = ship;
            this.simulationStalemate = simulationStalemate;
            this.randomHelper = randomHelper;
            Pattern = new List<IBlock>(PatternLength);
        }

        /// <summary>
        /// Gets the blocks of the pattern in the order they were shot
        /// </summary>
        public List<IBlock> Pattern { get; private set; }

        /// <summary>
        /// Gets or sets the colour of the pattern: null when empty, Wildcard while only wildcards were shot
        /// </summary>
        public BlockType? Color { get; set; }

        /// <summary>
        /// Gets whether the pattern has all its blocks
        /// </summary>
        public bool IsComplete
        {
            get { return Pattern.Count >= PatternLength; }
        }

        /// <summary>
        /// Gets the number of blocks shot in the pattern so far
        /// </summary>
        public int CurrentBlocksShotInSequence
        {
            get { return Pattern.Count; }
        }

        /// <summary>
        /// Gets whether the pattern has been dispersed by a mismatch
        /// </summary>
        public bool IsDispersed { get; private set; }

        /// <summary>
        /// Gets whether the pattern has flown away
        /// </summary>
        public bool HasFlownAway { get; private set; }

        /// <summary>
        /// Gets whether the block fits the pattern
        /// </summary>
        public bool Matches(IBlock block)
        {
            if (block == null || !block.BlockType.IsSmashable())
                return false;

            if (Color == null || Color.Value == BlockType.Wildcard)
            {
                // Wildcards shot so far may be limited to some colours.
                for (int i = 0; i < Pattern.Count; i++)
                {
                    var mask = Pattern[i].BlockTypeCollisionMask;
                    if (Pattern[i].BlockType == BlockType.Wildcard && mask != 0 && block.BlockType != BlockType.Wildcard &&
                        !BlockTypeCollisionMaskHelper.CollidesWith(mask, block.BlockType))
                        return false;
                }

                return true;
            }

            if (block.BlockType == BlockType.Wildcard)
                return BlockTypeCollisionMaskHelper.CollidesWith(block.BlockTypeCollisionMask, Color.Value);

            return block.BlockType == Color.Value;
        }

        /// <summary>
        /// Adds a shot block to the pattern
        /// </summary>
        public void Add(bool runLean, IBlock block, ref BlockType? previousVirtualBlockType, List<BoardAlteration> alterations)
        {
            Pattern.Add(block);
            if (alterations != null)
            {
                alterations.Add(new BoardAlteration(AlterationType.AddBlockToPattern, -1, -1, block));
            }

            if (Color == null || (Color.Value == BlockType.Wildcard && block.BlockType != BlockType.Wildcard))
            {
                if (alterations != null)
                {
                    alterations.Add(new BoardAlteration(AlterationType.PatternColorChanged, Color.HasValue ? (int)Color.Value : -1, -1, block));
                }

                Color = block.BlockType;
            }

            previousVirtualBlockType = block.IsVirtualBlock ? block.BlockType : (BlockType?)null;

            if (!runLean && isForSimulation && simulationStalemate != null)
            {
                simulationStalemate.QueueStalemateCheck();
            }
        }

        /// <summary>
        /// Takes the last block back out of the pattern, resetting the colour when it set it
        /// </summary>
        public void RemoveLastBlockFromPattern()
        {
            if (Pattern.Count == 0)
                return;

            Pattern.RemoveAt(Pattern.Count - 1);
            if (Pattern.Count == 0)
                Color = null;
        }

        /// <summary>
        /// Gets the number of blocks in the pattern that are really on the board
        /// </summary>
        public int GetNonVirtualBlockCount()
        {
            int count = 0;
            for (int i = 0; i < Pattern.Count; i++)
            {
                if (!Pattern[i].IsVirtualBlock)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Gets whether a bonus block is in the pattern
        /// </summary>
        public bool ContainsBonusBlock()
        {
            for (int i = 0; i < Pattern.Count; i++)
            {
                if (Pattern[i].IsBonusBlock)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the colours the next block may have: 255 for any
        /// </summary>
        public byte GetRepresentativeBlockTypeCollisionMask()
        {
            if (Color.HasValue && Color.Value.IsStandardColor())
                return BlockTypeCollisionMaskHelper.GetCollisionMask(Color.Value);

            byte mask = 255;
            for (int i = 0; i < Pattern.Count; i++)
            {
                if (Pattern[i].BlockType == BlockType.Wildcard && Pattern[i].BlockTypeCollisionMask != 0)
                    mask &= Pattern[i].BlockTypeCollisionMask;
            }

            return mask;
        }

        /// <summary>
        /// Gets the block a shot up the column would hit: the lowest block that does not let shots through
        /// </summary>
        public IBlock GetTargetedBlock(int column)
        {
            if (column < 0 || column >= board.Columns.Length)
                return null;

            var blocks = board.Columns[column];
            for (int i = blocks.Count - 1; i >= 0; i--)
            {
                var block = blocks[i];
                if (block.IsAlive && !block.IsPassThrough)
                    return block;
            }

            return null;
        }

        /// <summary>
        /// Gets blocks the player could shoot next to complete the pattern, for a hint
        /// </summary>
        public List<IBlock> GetPotentialPattern()
        {
            var needed = PatternLength - Pattern.Count;
            var best = new List<IBlock>();
            for (int c = 0; c < Colors.Length; c++)
            {
                if (Color.HasValue && Color.Value.IsStandardColor() && Color.Value != Colors[c])
                    continue;

                var found = new List<IBlock>();
                for (int column = 0; column < board.Columns.Length && found.Count < needed; column++)
                {
                    var block = GetTargetedBlock(column);
                    if (block != null && block.CanBeDestroyed && Matches(block) &&
                        (block.BlockType == Colors[c] || BlockTypeCollisionMaskHelper.CollidesWith(block.BlockTypeCollisionMask, Colors[c])))
                    {
                        found.Add(block);
                    }
                }

                if (found.Count > best.Count)
                    best = found;
                if (best.Count >= needed)
                    break;
            }

            return best;
        }

        /// <summary>
        /// Breaks the pattern up after a mismatch
        /// </summary>
        public void Disperse()
        {
            IsDispersed = true;
            Pattern.Clear();
            Color = null;
        }

        /// <summary>
        /// Sends the pattern's blocks off the board, which ends its collection
        /// </summary>
        public void FlyAway()
        {
            HasFlownAway = true;
            for (int i = 0; i < Pattern.Count; i++)
            {
                if (Pattern[i].IsAlive)
                    Pattern[i].Fly();
            }

            if (Collected != null)
                Collected(this, EventArgs.Empty);
        }
    }
}
