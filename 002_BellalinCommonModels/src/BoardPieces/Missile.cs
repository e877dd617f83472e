using Bellalin.Common.Models.Boards;

namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// A shot flying up from the ship to the block it was aimed at
    /// </summary>
    public class Missile : BoardPiece, IMissile
    {
        /// <summary>
        /// Board the missile flies on
        /// </summary>
        private readonly IBoard board;

        /// <summary>
        /// Creates a missile at the ship, flying at the target
        /// </summary>
        public Missile(IBoard board, IShip ship, IBoardPiece target, float speed)
        {
            this.board = board;
            TargetedBoardPiece = target;
            Column = ship.Column;
            Row = ship.Row;
            X = ship.X;
            Y = ship.Y;
            Speed = speed;
        }

        /// <inheritdoc />
        public override PieceType PieceType
        {
            get { return PieceType.Missile; }
        }

        /// <inheritdoc />
        public IBoardPiece TargetedBoardPiece { get; private set; }

        /// <inheritdoc />
        public IBoardPiece BoardPieceDestroyed { get; private set; }

        /// <inheritdoc />
        public bool HasDestroyedBoardPiece { get; private set; }

        /// <inheritdoc />
        public bool HitObstacle { get; private set; }

        /// <summary>
        /// Gets whether the missile has reached its target
        /// </summary>
        public bool HasReachedTarget
        {
            get { return TargetedBoardPiece == null || Y <= TargetedBoardPiece.Y + 0.5f; }
        }

        /// <inheritdoc />
        public override void Update(float elapsedTime)
        {
            // Missiles fly straight up their column.
            X = Column;
            Y -= Speed * elapsedTime;
        }

        /// <summary>
        /// Whether a hit on the target destroys it
        /// </summary>
        protected virtual bool CanDestroy(IBlock block)
        {
            return block.CanBeDestroyed;
        }

        /// <inheritdoc />
        public void OnHit(bool destroyed)
        {
            if (!IsAlive)
                return;

            var block = TargetedBoardPiece as IBlock;
            BoardPieceDestroyed = TargetedBoardPiece;
            HasDestroyedBoardPiece = destroyed;
            HitObstacle = block != null && block.BlockType.IsBlocker();
            IsAlive = false;
            board.Remove(this);
        }

        /// <summary>
        /// Resolves the hit: destroys the target when it can be, shakes a blocker otherwise
        /// </summary>
        public void Hit()
        {
            var block = TargetedBoardPiece as IBlock;
            var destroyed = false;
            if (block != null && block.IsAlive)
            {
                if (CanDestroy(block))
                {
                    block.Destroy(true);
                    destroyed = true;
                }
                else if (block.BlockType.IsBlocker())
                {
                    block.Stutter();
                }
            }

            OnHit(destroyed);
        }
    }
}
