namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Kinds of board particle, which tell a view how to draw one
    /// </summary>
    public enum ParticleType
    {
        Missile,
        Celebration,
        AfterImage,
        BlockAfterImage,
        Match3,
        ColorIdentifier,
        SequenceCount,
        ShockWaveDust,
        PoofDust,
        PatternComplete,
        PatternBroken,
        Sparkle
    }
}
