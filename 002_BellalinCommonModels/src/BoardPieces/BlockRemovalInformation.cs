namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// What the pattern looked like when a block was shot, kept for the effects shown when it goes
    /// </summary>
    public struct BlockRemovalInformation
    {
        /// <summary>
        /// Creates the removal information
        /// </summary>
        public BlockRemovalInformation(BlockRemovalType removalType, byte patternColorMaskWhenRemoved, int blocksShotInSequenceWhenRemoved, int numberOfConsecutiveMatchesInRoundWhenRemoved, bool containsBonusBlock)
            : this()
        {
            RemovalType = removalType;
            PatternColorMaskWhenRemoved = patternColorMaskWhenRemoved;
            BlocksShotInSequenceWhenRemoved = blocksShotInSequenceWhenRemoved;
            NumberOfConsecutiveMatchesInRoundWhenRemoved = numberOfConsecutiveMatchesInRoundWhenRemoved;
            ContainsBonusBlock = containsBonusBlock;
        }

        /// <summary>
        /// Gets how the block fitted into the pattern
        /// </summary>
        public BlockRemovalType RemovalType { get; private set; }

        /// <summary>
        /// Gets the pattern's colours when the block was shot
        /// </summary>
        public byte PatternColorMaskWhenRemoved { get; private set; }

        /// <summary>
        /// Gets the block's place in its triplet, 1 to 3
        /// </summary>
        public int BlocksShotInSequenceWhenRemoved { get; private set; }

        /// <summary>
        /// Gets the player's run of consecutive matches at the time
        /// </summary>
        public int NumberOfConsecutiveMatchesInRoundWhenRemoved { get; private set; }

        /// <summary>
        /// Gets whether the pattern held a bonus block
        /// </summary>
        public bool ContainsBonusBlock { get; private set; }
    }
}
