namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// A shot flying from the ship towards a block
    /// </summary>
    public interface IMissile : IBoardPiece
    {
        /// <summary>
        /// Gets the block the missile is flying at
        /// </summary>
        IBoardPiece TargetedBoardPiece { get; }

        /// <summary>
        /// Gets the piece the missile destroyed, or null
        /// </summary>
        IBoardPiece BoardPieceDestroyed { get; }

        /// <summary>
        /// Gets whether the missile destroyed the piece it hit
        /// </summary>
        bool HasDestroyedBoardPiece { get; }

        /// <summary>
        /// Gets whether the missile hit something that stops shots
        /// </summary>
        bool HitObstacle { get; }

        /// <summary>
        /// Gets or sets the speed of the missile in rows per second
        /// </summary>
        float Speed { get; set; }

        /// <summary>
        /// Called by the collider when the missile reaches its target
        /// </summary>
        /// <param name="destroyed">True when the target was destroyed</param>
        void OnHit(bool destroyed);
    }
}
