namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// The kinds of block.  The five standard colours come first and, with the wildcard,
    /// index the colour bits of a collision mask (1 &lt;&lt; (int)blockType).
    /// </summary>
    public enum BlockType
    {
        Red = 0,
        Blue = 1,
        Yellow = 2,
        Green = 3,
        Purple = 4,
        Wildcard = 5,
        Tumbleblock = 6,
        ShotBlocker = 7,
        FloatingBlockerEven = 8,
        FloatingBlockerOdd = 9,
        FloatingBlockerCountdown = 10
    }
}
