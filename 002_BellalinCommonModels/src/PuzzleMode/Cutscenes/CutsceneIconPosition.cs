namespace Bellalin.Common.Models.PuzzleMode.Cutscenes
{
    /// <summary>
    /// Side of the screen a cutscene's character icon is on
    /// </summary>
    public enum CutsceneIconPosition
    {
        Right
    }
}
