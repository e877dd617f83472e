using System;
using Bellalin.Common.Models.BoardPieces;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Tells that a missile has landed and left the board
    /// </summary>
    public class MissileRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event arguments
        /// </summary>
        public MissileRemovedEventArgs(IMissile missile)
        {
            Missile = missile;
        }

        /// <summary>
        /// Gets the missile
        /// </summary>
        public IMissile Missile { get; private set; }

        /// <summary>
        /// Gets whether the missile destroyed what it hit
        /// </summary>
        public bool DestroyedBoardPiece
        {
            get { return Missile.HasDestroyedBoardPiece; }
        }
    }
}
