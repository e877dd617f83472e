/*
 * Emits a half-second sparkle at a board position on the Z=0 plane, moving one row a second in
 * direction theta and turned to face it; the base class's Update then moves it and fades it out.
 */
using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// A sparkle given off by a block
    /// </summary>
    public class SparkleParticle : TimedBoardParticle
    {
        public override ParticleType ParticleType
        {
            get { return ParticleType.Sparkle; }
        }

        protected override float Lifetime
        {
            get { return 0.5f; }
        }

        /// <summary>
        /// Starts the particle
        /// </summary>
        public void Reset(uint id, float x, float y, float theta)
        {
            // Start zeroes every velocity, so the velocity has to be set after this call.
            Start(id, x, y, 0f);
            VelocityX = (float)System.Math.Cos(theta);
            VelocityY = (float)System.Math.Sin(theta);
            ZRotation = theta;
        }
    }
}
