namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// The kinds of piece that can sit on a board
    /// </summary>
    public enum PieceType
    {
        Block,
        Ship,
        Missile
    }

    /// <summary>
    /// Helpers for <see cref="PieceType"/>
    /// </summary>
    public static class PieceTypeExtensions
    {
        /// <summary>
        /// Gets whether the piece is a projectile fired by a ship
        /// </summary>
        public static bool IsMissile(this PieceType pieceType)
        {
            return pieceType == PieceType.Missile;
        }
    }
}
