using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Dust thrown up by a shock wave
    /// </summary>
    public class ShockWaveDust : TimedBoardParticle
    {
        public override ParticleType ParticleType
        {
            get { return ParticleType.ShockWaveDust; }
        }

        protected override float Lifetime
        {
            get { return 1.0f; }
        }

        /// <summary>
        /// Starts the particle
        /// </summary>
        public void Reset(uint id, ShockWaveSettings shockWaveSettings, float x, float y, float z, float vx, float vy, float vz, float rotation, float rotationalVelocity, bool isFront)
        {
            Start(id, x, y, z);
            VelocityX = vx * 60f;
            VelocityY = vy * 60f;
            VelocityZ = vz * 60f;
            ZRotation = rotation;
            RotationalVelocity = rotationalVelocity * 60f;
            IsFront = isFront;
        }
    }
}
