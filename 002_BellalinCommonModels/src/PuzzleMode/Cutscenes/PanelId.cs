namespace Bellalin.Common.Models.PuzzleMode.Cutscenes
{
    /// <summary>
    /// The pictures cutscenes are made of
    /// </summary>
    public enum PanelId
    {
        First,
        World1011,
        World1012,
        World1013,
        World1014,
        World1015,
        World1016
    }
}
