namespace Bellalin.Common.Models.BoardPieces.States
{
    /// <summary>
    /// Life stage of a block
    /// </summary>
    public enum BlockState
    {
        Alive,
        HasFailed,
        DestroyedFromLoss
    }
}
