using System.Collections.Generic;
using Bellalin.Common.Models.BoardPieces;

namespace Bellalin.Common.Models.Collisions
{
    /// <summary>
    /// Finds missiles that have reached what they were fired at
    /// </summary>
    public interface ICollider
    {
        /// <summary>
        /// Resolves every missile among the pieces that has reached its target
        /// </summary>
        void Collide(List<IBoardPiece> pieces);
    }
}
