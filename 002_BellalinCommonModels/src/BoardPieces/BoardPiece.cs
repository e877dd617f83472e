using System;

namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// Position, life and movement shared by blocks, ships and missiles.  The drawn position
    /// (<see cref="X"/>, <see cref="Y"/>) moves towards the logical one (<see cref="Column"/>,
    /// <see cref="Row"/>) at <see cref="Speed"/> cells a second.
    /// </summary>
    public abstract class BoardPiece : IBoardPiece
    {
        /// <summary>
        /// Source of the ids; ids increase in creation order
        /// </summary>
        private static int lastId;

        /// <summary>
        /// Creates a piece with a fresh id
        /// </summary>
        protected BoardPiece()
        {
            Id = NextId();
            IsActive = true;
            IsAlive = true;
            Speed = 10f;
        }

        /// <summary>
        /// Hands out the next piece id
        /// </summary>
        protected static int NextId()
        {
            return System.Threading.Interlocked.Increment(ref lastId);
        }

        /// <inheritdoc />
        public int Id { get; protected set; }

        /// <inheritdoc />
        public abstract PieceType PieceType { get; }

        /// <inheritdoc />
        public virtual int Column { get; set; }

        /// <inheritdoc />
        public virtual int Row { get; set; }

        /// <inheritdoc />
        public float X { get; set; }

        /// <inheritdoc />
        public float Y { get; set; }

        /// <inheritdoc />
        public float YOffset { get; set; }

        /// <inheritdoc />
        public float YRotation { get; set; }

        /// <inheritdoc />
        public bool IsActive { get; protected set; }

        /// <inheritdoc />
        public bool IsAlive { get; protected set; }

        /// <inheritdoc />
        public bool IsPassThrough { get; set; }

        /// <inheritdoc />
        public virtual bool CanPushDown
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets how fast the drawn position follows the logical one, in cells a second
        /// </summary>
        public float Speed { get; set; }

        /// <summary>
        /// Gets the number of times the piece has been actualized, so views can notice a change
        /// </summary>
        public int ActualizationCount { get; private set; }

        /// <summary>
        /// Gets the kind of the last change the piece was told about
        /// </summary>
        public ActualizationType LastActualization { get; private set; }

        /// <summary>
        /// Gets whether the piece is being pushed down a row and has not got there yet
        /// </summary>
        public bool IsMovingDown { get; private set; }

        /// <inheritdoc />
        public virtual void MoveDown()
        {
            IsMovingDown = true;
        }

        /// <inheritdoc />
        public virtual void Actualize(ActualizationType actualizationType)
        {
            LastActualization = actualizationType;
            ActualizationCount++;
        }

        /// <inheritdoc />
        public virtual void Update(float elapsedTime)
        {
            var step = Speed * elapsedTime;
            X = MoveTowards(X, Column, step);
            Y = MoveTowards(Y, Row, step);
            if (Y == Row)
                IsMovingDown = false;
        }

        /// <inheritdoc />
        public virtual void Destroy(bool animate)
        {
            IsAlive = false;
            IsActive = false;
        }

        /// <inheritdoc />
        public virtual void OnRemoved()
        {
            IsActive = false;
        }

        /// <summary>
        /// Moves a value towards a target by at most step, landing exactly on it
        /// </summary>
        protected static float MoveTowards(float value, float target, float step)
        {
            if (Math.Abs(target - value) <= step)
                return target;

            return value + Math.Sign(target - value) * step;
        }
    }
}
