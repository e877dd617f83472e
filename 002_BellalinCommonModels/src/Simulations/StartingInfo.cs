namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// The pattern a simulation restarts with from a checkpoint.  Pattern blocks are stored as
    /// (int)BlockType + 1, so 0 means none.
    /// </summary>
    public struct StartingInfo
    {
        public StartingInfo(bool isVirtualBlock, byte firstPatternBlock, byte secondPatternBlock)
            : this()
        {
            IsVirtualBlock = isVirtualBlock;
            FirstPatternBlock = firstPatternBlock;
            SecondPatternBlock = secondPatternBlock;
        }

        /// <summary>
        /// Gets whether the first pattern block is virtual
        /// </summary>
        public bool IsVirtualBlock { get; private set; }

        /// <summary>
        /// Gets the first block of the pattern, (int)BlockType + 1, or 0
        /// </summary>
        public byte FirstPatternBlock { get; private set; }

        /// <summary>
        /// Gets the second block of the pattern, (int)BlockType + 1, or 0
        /// </summary>
        public byte SecondPatternBlock { get; private set; }
    }
}
