using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Shows a shot block's place in its triplet
    /// </summary>
    public class SequenceCountParticle : TimedBoardParticle
    {
        public override ParticleType ParticleType
        {
            get { return ParticleType.SequenceCount; }
        }

        protected override float Lifetime
        {
            get { return 0.8f; }
        }

        /// <summary>
        /// Starts the particle
        /// </summary>
        public void Reset(uint id, byte colorMask, float x, float y, StringId text)
        {
            Start(id, x, y, 0f);
            ColorMask = colorMask;
            Text = text;
            VelocityY = -0.75f;
        }
    }
}
