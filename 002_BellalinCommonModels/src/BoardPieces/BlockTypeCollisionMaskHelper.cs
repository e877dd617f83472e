namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// Works with collision masks: one bit per colour, bit (int)blockType.  A block matches the
    /// colours whose bits are set in its mask; a wildcard's mask of 0 matches every colour.
    /// </summary>
    public static class BlockTypeCollisionMaskHelper
    {
        /// <summary>
        /// Bits of the five standard colours
        /// </summary>
        public const byte AllColorsMask = (1 << (int)BlockType.Red) | (1 << (int)BlockType.Blue) | (1 << (int)BlockType.Yellow) | (1 << (int)BlockType.Green) | (1 << (int)BlockType.Purple);

        /// <summary>
        /// Gets the mask of a block of the given type.  A wildcard gets 0, which matches every colour;
        /// blockers have a bit of their own, and floating blockers match nothing.
        /// </summary>
        public static byte GetCollisionMask(BlockType blockType)
        {
            if (blockType.IsStandardColor() || blockType == BlockType.ShotBlocker)
                return (byte)(1 << (int)blockType);

            return 0;
        }

        /// <summary>
        /// As <see cref="GetCollisionMask"/>, but a wildcard gets the bits of every colour it stands for
        /// </summary>
        public static byte GetCollisionMaskIncludingGenericWildcards(BlockType blockType)
        {
            if (blockType == BlockType.Wildcard)
                return AllColorsMask;

            return GetCollisionMask(blockType);
        }

        /// <summary>
        /// Gets whether a block with the mask can match a block of the given type
        /// </summary>
        public static bool CollidesWith(byte collisionMask, BlockType blockType)
        {
            if (blockType == BlockType.Wildcard || collisionMask == 0)
                return true;

            return (collisionMask & GetCollisionMask(blockType)) != 0;
        }

        /// <summary>
        /// Gets whether a block with the mask can match the given block
        /// </summary>
        public static bool CollidesWith(byte collisionMask, IBlock block)
        {
            if (block.BlockType == BlockType.Wildcard)
                return collisionMask == 0 || block.BlockTypeCollisionMask == 0 || (collisionMask & block.BlockTypeCollisionMask) != 0;

            return CollidesWith(collisionMask, block.BlockType);
        }

        /// <summary>
        /// Gets whether the mask stands for exactly one colour
        /// </summary>
        public static bool CollidesWithExactlyOneColor(byte collisionMask)
        {
            int colors = collisionMask & AllColorsMask;
            return colors != 0 && (colors & (colors - 1)) == 0;
        }
    }
}
