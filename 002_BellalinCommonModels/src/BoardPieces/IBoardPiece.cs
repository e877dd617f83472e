namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// Anything that sits on a board: a block, the ship or a missile
    /// </summary>
    public interface IBoardPiece
    {
        /// <summary>
        /// Gets the id of the piece, unique on its board and increasing in creation order
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets the kind of piece
        /// </summary>
        PieceType PieceType { get; }

        /// <summary>
        /// Gets or sets the column the piece is in
        /// </summary>
        int Column { get; set; }

        /// <summary>
        /// Gets or sets the row the piece belongs in
        /// </summary>
        int Row { get; set; }

        /// <summary>
        /// Gets or sets the horizontal position drawn, in columns
        /// </summary>
        float X { get; set; }

        /// <summary>
        /// Gets or sets the vertical position drawn, in rows
        /// </summary>
        float Y { get; set; }

        /// <summary>
        /// Gets or sets an extra vertical offset applied when drawing
        /// </summary>
        float YOffset { get; set; }

        /// <summary>
        /// Gets or sets the rotation about the vertical axis
        /// </summary>
        float YRotation { get; set; }

        /// <summary>
        /// Gets whether the piece is still on the board and being updated
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Gets whether the piece has not been destroyed
        /// </summary>
        bool IsAlive { get; }

        /// <summary>
        /// Gets or sets whether shots pass through the piece
        /// </summary>
        bool IsPassThrough { get; set; }

        /// <summary>
        /// Gets whether the piece is pushed down when a new row is added
        /// </summary>
        bool CanPushDown { get; }

        /// <summary>
        /// Tells the piece it is being pushed one row down; the board moves its row
        /// </summary>
        void MoveDown();

        /// <summary>
        /// Brings the piece's drawn state in line with the board after a change
        /// </summary>
        void Actualize(ActualizationType actualizationType);

        /// <summary>
        /// Advances the piece's animations
        /// </summary>
        void Update(float elapsedTime);

        /// <summary>
        /// Destroys the piece
        /// </summary>
        /// <param name="animate">True to play the destruction animation</param>
        void Destroy(bool animate);

        /// <summary>
        /// Called once the board has removed the piece
        /// </summary>
        void OnRemoved();
    }
}
