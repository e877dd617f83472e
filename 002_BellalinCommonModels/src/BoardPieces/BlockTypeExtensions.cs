using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// Helpers for <see cref="BlockType"/>
    /// </summary>
    public static class BlockTypeExtensions
    {
        /// <summary>
        /// Number of block types, for arrays indexed by (int)blockType
        /// </summary>
        public const int Count = (int)BlockType.FloatingBlockerCountdown + 1;

        /// <summary>
        /// Gets whether the block is one of the five plain colours
        /// </summary>
        public static bool IsStandardColor(this BlockType blockType)
        {
            return blockType >= BlockType.Red && blockType <= BlockType.Purple;
        }

        /// <summary>
        /// Gets whether a shot can destroy the block as part of a pattern: the colours and the wildcard
        /// </summary>
        public static bool IsSmashable(this BlockType blockType)
        {
            return blockType.IsStandardColor() || blockType == BlockType.Wildcard;
        }

        /// <summary>
        /// Gets whether the block is a floating blocker
        /// </summary>
        public static bool IsFloatingBlocker(this BlockType blockType)
        {
            return blockType == BlockType.FloatingBlockerEven || blockType == BlockType.FloatingBlockerOdd || blockType == BlockType.FloatingBlockerCountdown;
        }

        /// <summary>
        /// Gets whether the block stops shots: shot blockers and floating blockers
        /// </summary>
        public static bool IsBlocker(this BlockType blockType)
        {
            return blockType == BlockType.ShotBlocker || blockType.IsFloatingBlocker();
        }

        /// <summary>
        /// Gets the name of the block's colour shown to the player
        /// </summary>
        public static StringId ToStringId(this BlockType blockType)
        {
            switch (blockType)
            {
                case BlockType.Red:
                    return StringId.Red;
                case BlockType.Blue:
                    return StringId.Blue;
                case BlockType.Yellow:
                    return StringId.Yellow;
                case BlockType.Green:
                    return StringId.Green;
                case BlockType.Purple:
                    return StringId.Purple;
                case BlockType.Wildcard:
                    return StringId.Wildcard;
                default:
                    return StringId.Empty;
            }
        }
    }
}
