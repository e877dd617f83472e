namespace Bellalin.Common.Models.PuzzleMode.Cutscenes
{
    /// <summary>
    /// How a caption is brought on screen
    /// </summary>
    public enum CaptionEffect
    {
        None,
        BigZoom,
        Flash,
        MoveDown,
        MoveUp,
        Nag,
        PushDown,
        Shake,
        ShakeAfter,
        ShakeLong,
        ShakeShort,
        ShowInFlash,
        StepIn,
        Zoom,
        ZoomFast,
        ZoomInAndOut,
        ZoomStep
    }
}
