namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// How a block is highlighted for the player
    /// </summary>
    public enum BlockHighlightType
    {
        None
    }
}
