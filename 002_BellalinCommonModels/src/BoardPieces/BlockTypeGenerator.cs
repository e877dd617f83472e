using System;

namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// Picks random block colours
    /// </summary>
    public class BlockTypeGenerator
    {
        private System.Random random = new System.Random();

        /// <summary>
        /// Restarts the sequence from a seed, so a board can be repeated
        /// </summary>
        public void Reset(int seed)
        {
            random = new System.Random(seed);
        }

        /// <summary>
        /// Picks one of the first numberOfColors colours
        /// </summary>
        public BlockType Next(int numberOfColors)
        {
            var colors = Math.Max(1, Math.Min(numberOfColors, (int)BlockType.Purple + 1));
            return (BlockType)random.Next(colors);
        }

        /// <summary>
        /// Gets a number from 0 to below maxValue
        /// </summary>
        public int NextInt(int maxValue)
        {
            return random.Next(maxValue);
        }
    }
}
