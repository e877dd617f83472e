namespace Bellalin.Common.Models.Boards
{
    using Bellalin.Common.Models.BoardPieces;

    /// <summary>
    /// Board alteration.
    /// </summary>
    public struct BoardAlteration
    {
        /// <summary>
        /// Alteration type.
        /// </summary>
        public AlterationType AlterationType;

        /// <summary>
        /// Column of the block.
        /// </summary>
        public int Column;

        /// <summary>
        /// Row of the block.
        /// </summary>
        public int Row;

        /// <summary>
        /// Block to alter.
        /// </summary>
        public IBlock Block;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoardAlteration" /> struct.
        /// </summary>
        /// <param name="alterationType">Alteration type.</param>
        /// <param name="column">Column of the block.</param>
        /// <param name="row">Row of the block.</param>
        /// <param name="block">Block to alter.</param>
        public BoardAlteration(AlterationType alterationType, int column, int row, IBlock block)
        {
            // A struct, so copies are independent; Block is still a shared reference.
            this.AlterationType = alterationType;
            this.Column = column;
            this.Row = row;
            this.Block = block;
        }
    }
}
