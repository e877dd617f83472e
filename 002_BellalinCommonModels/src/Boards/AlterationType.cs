namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Kinds of change recorded while a shot is tested, so the board can be put back
    /// </summary>
    public enum AlterationType
    {
        AddBlock,
        AddBlockToPattern,
        AddFloatingBlock,
        RemoveBlock,
        IncrementRow,
        DecrementRow,
        IncrementNumberOfBlocksShot,
        ColumnFlip,
        RowShift,
        DecrementCountdownBlockerNumber,
        PatternColorChanged,
        RepeatedColorLockPreviousColorChanged,
        ToggleBlockCanBeDestroyedState,
        ToggleBlockPassThroughState,
        ToggleStaggeredState,
        WildcardBlockTypeMaskChanged
    }
}
