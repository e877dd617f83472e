using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Flash shown where a pattern was broken
    /// </summary>
    public class PatternBrokenParticle : TimedBoardParticle
    {
        public override ParticleType ParticleType
        {
            get { return ParticleType.PatternBroken; }
        }

        protected override float Lifetime
        {
            get { return 0.75f; }
        }

        /// <summary>
        /// Starts the particle
        /// </summary>
        public void Reset(uint id, float x, float y)
        {
            Start(id, x, y, 0f);
        }
    }
}
