namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// How a shot block fitted into the pattern
    /// </summary>
    public enum BlockRemovalType
    {
        Mismatch,
        SuccessfulRemovalButNotEndOfTriplet,
        SuccessfulRemovalAndEndOfTriplet
    }
}
