/*
 * A short dust puff that TimedBoardParticle.Start places, moves by its velocities and fades out.
 * ShockWaveDust reuses this Reset with a longer lifetime.
 */
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// A puff of dust where a block vanished
    /// </summary>
    public class PoofDust : TimedBoardParticle
    {
        public override ParticleType ParticleType
        {
            get { return ParticleType.PoofDust; }
        }

        protected override float Lifetime
        {
            // Update lowers opacity linearly to zero over 0.6 seconds, so at 0.3 seconds it is
            // half the starting opacity.
            get { return 0.6f; }
        }

        /// <summary>
        /// Starts the particle
        /// </summary>
        public void Reset(uint id, ShockWaveSettings shockWaveSettings, float x, float y, float z, float vx, float vy, float vz, float rotation, float rotationalVelocity, bool isFront)
        {
            Start(id, x, y, z);
            // Times 60 gives the rows-a-second rate Update expects, so a vx of 0.1 becomes 6.
            VelocityX = vx * 60f;
            VelocityY = vy * 60f;
            VelocityZ = vz * 60f;
            ZRotation = rotation;
            RotationalVelocity = rotationalVelocity * 60f;
            IsFront = isFront;
        }
    }
}
