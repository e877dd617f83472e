namespace Bellalin.Common.Models.Sounds
{
    /// <summary>
    /// Where on screen a sound effect comes from, for panning.
    /// </summary>
    public enum SoundSource
    {
        Middle,
        Left,
        Right,
        FarLeft,
        FarRight,
        Board1,
        Board2,
        Board3,
        Board4
    }
}
