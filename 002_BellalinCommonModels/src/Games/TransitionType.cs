namespace Bellalin.Common.Models.Games
{
    /// <summary>
    /// How the view of a state comes in over the previous one.
    /// </summary>
    public enum TransitionType
    {
        CrossFade,
        StoryCrossFade,
        LeftToRight,
        SlideLeft,
        SlideRight,
        SlideUp,
        SlideDown
    }
}
