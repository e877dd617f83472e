namespace Bellalin.Common.Models.Boards
{
    using Bellalin.Common.Models.BoardPieces;

    /// <summary>
    /// Used for sorting, consists of the square's index, and the BlockTypeID (used for sorting).
    /// </summary>
    internal struct BoardPieceIDPair
    {
        /// <summary>
        /// The sorting ID - used to sort a list of eles and then the original list can be mapped using this.
        /// </summary>
        public int ID;

        /// <summary>
        /// The actual IBoardPiece object.
        /// </summary>
        public IBoardPiece BoardPiece;

        /// <summary>
        /// Initializes a new instance of the BoardPieceIDPair struct.
        /// </summary>
        /// <param name="id">The sorting ID.</param>
        /// <param name="boardPiece">The IBoardPiece object.</param>
        public BoardPieceIDPair(int id, IBoardPiece boardPiece)
        {
            // ID is the sort key; BoardPiece keeps the piece it maps back to after sorting.
            this.ID = id;
            this.BoardPiece = boardPiece;
        }
    }
}
