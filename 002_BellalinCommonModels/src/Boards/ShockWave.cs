using System;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Throws up dust particles into a board's particle container
    /// </summary>
    public class ShockWave : IShockWave
    {
        /// <summary>
        /// Number of puffs thrown to each side by <see cref="LaunchParticles"/>
        /// </summary>
        private const int ParticlesPerSide = 6;

        private readonly ShockWaveSettings settings;
        private readonly IBoardParticleContainer particleContainer;

        /// <summary>
        /// Creates a shock wave for a board's particles
        /// </summary>
        public ShockWave(ShockWaveSettings settings, IBoardParticleContainer particleContainer)
        {
            this.settings = settings;
            this.particleContainer = particleContainer;
        }

        /// <inheritdoc />
        public void LaunchParticles(float x)
        {
            for (int i = 0; i < ParticlesPerSide; i++)
            {
                var speed = 0.05f + (float)RandomHelper.SharedRandom.NextDouble() * 0.1f;
                LaunchParticle(x, 0f, -speed, speed / 2f, i % 2 == 0);
                LaunchParticle(x, 0f, speed, speed / 2f, i % 2 == 1);
            }
        }

        /// <inheritdoc />
        public void LaunchParticle(float x, float y, float vx, float vy, bool isFront)
        {
            var rotation = (float)(RandomHelper.SharedRandom.NextDouble() * Math.PI * 2);
            var rotationalVelocity = (float)(RandomHelper.SharedRandom.NextDouble() - 0.5) * 0.2f;
            particleContainer.AddShockWaveDustParticle(settings, x, y, 0f, vx, vy, 0f, rotation, rotationalVelocity, isFront);
        }
    }
}
