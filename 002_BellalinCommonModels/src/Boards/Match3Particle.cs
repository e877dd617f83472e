using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Text that rises from a completed triplet, with the run of matches
    /// </summary>
    public class Match3Particle : TimedBoardParticle
    {
        public override ParticleType ParticleType
        {
            get { return ParticleType.Match3; }
        }

        protected override float Lifetime
        {
            get { return 1.2f; }
        }

        /// <summary>
        /// Starts the particle
        /// </summary>
        public void Reset(uint id, byte colorMask, float x, float y, StringId text, int value)
        {
            Start(id, x, y, 0f);
            ColorMask = colorMask;
            Text = text;
            Value = value;
            VelocityY = -0.5f;
        }
    }
}
