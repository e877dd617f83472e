using Bellalin.Common.Models.Boards;

namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// A misfired shot: it flies at the block but bounces off without destroying it
    /// </summary>
    public class Dud : Missile
    {
        /// <summary>
        /// Creates a dud at the ship, flying at the target
        /// </summary>
        public Dud(IBoard board, IShip ship, IBoardPiece target, float speed)
            : base(board, ship, target, speed)
        {
        }

        /// <inheritdoc />
        protected override bool CanDestroy(IBlock block)
        {
            return false;
        }
    }
}
