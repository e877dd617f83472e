using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Names the colour a block can be matched with
    /// </summary>
    public class ColorIdentifierParticle : TimedBoardParticle
    {
        public override ParticleType ParticleType
        {
            get { return ParticleType.ColorIdentifier; }
        }

        protected override float Lifetime
        {
            get { return 1.0f; }
        }

        /// <summary>
        /// Starts the particle
        /// </summary>
        public void Reset(uint id, byte colorMask, float x, float y, StringId text)
        {
            Start(id, x, y, 0f);
            ColorMask = colorMask;
            Text = text;
        }
    }
}
