using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// A fading copy of a moving block
    /// </summary>
    public class BlockAfterImageParticle : TimedBoardParticle
    {
        /// <summary>
        /// Gets the kind of block that left the after image
        /// </summary>
        public BlockType BlockType { get; private set; }

        public override ParticleType ParticleType
        {
            get { return ParticleType.BlockAfterImage; }
        }

        protected override float Lifetime
        {
            get { return 0.3f; }
        }

        /// <summary>
        /// Starts the particle
        /// </summary>
        public void Reset(uint id, BlockType blockType, float x, float y, float z, float rotationZ)
        {
            StartingOpacity = 0.5f;
            Start(id, x, y, z);
            ZRotation = rotationZ;
            BlockType = blockType;
            ColorMask = BlockTypeCollisionMaskHelper.GetCollisionMaskIncludingGenericWildcards(blockType);
        }
    }
}
