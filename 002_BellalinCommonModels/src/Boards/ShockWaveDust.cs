namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Dust thrown up by a shock wave: it moves as a vanished block's puff of dust does, for longer
    /// </summary>
    public class ShockWaveDust : PoofDust
    {
        public override ParticleType ParticleType
        {
            get { return ParticleType.ShockWaveDust; }
        }

        protected override float Lifetime
        {
            get { return 1.0f; }
        }
    }
}
