using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// A fading copy of a moving ship
    /// </summary>
    public class AfterImageParticle : TimedBoardParticle
    {
        /// <summary>
        /// Gets the character whose ship left the after image
        /// </summary>
        public int CharacterIndex { get; private set; }

        public override ParticleType ParticleType
        {
            get { return ParticleType.AfterImage; }
        }

        protected override float Lifetime
        {
            get { return 0.3f; }
        }

        /// <summary>
        /// Starts the particle
        /// </summary>
        public void Reset(uint id, int characterIndex, float x, float y, float z, float rotationZ, float startingTransparency)
        {
            StartingOpacity = startingTransparency;
            Start(id, x, y, z);
            ZRotation = rotationZ;
            CharacterIndex = characterIndex;
        }
    }
}
