namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// What changed on the board, so a piece can bring its drawn state in line
    /// </summary>
    public enum ActualizationType
    {
        TotalRefresh,
        NonBlockMovement,
        AnyBlockAdded,
        AnyBlockRemoved,
        SelfBlockAdded,
        SelfBlockRemoved,
        AboveBlockRemoved,
        TripletRemoved,
        BoardClearing,
        ForceLockState
    }
}
