namespace Bellalin.Common.Models.Particles
{
    /// <summary>
    /// The shapes a standard particle can have; the value indexes the standard particle sprites
    /// </summary>
    public enum ParticleName
    {
        Square = 0,
        Circle = 1,
        Triangle = 2,
        Glow = 3
    }
}
