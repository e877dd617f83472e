namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// A block's part in the row shift modifier
    /// </summary>
    public enum RowShiftingType
    {
        None,
        RowShiftingPiece,
        AboveRowShiftingPiece,
        BelowRowShiftingPiece
    }
}
