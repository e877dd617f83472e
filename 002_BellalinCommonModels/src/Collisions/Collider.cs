using System.Collections.Generic;
using Bellalin.Common.Models.BoardPieces;

namespace Bellalin.Common.Models.Collisions
{
    /// <summary>
    /// Resolves missiles against the blocks they were fired at
    /// </summary>
    public class Collider : ICollider
    {
        /// <inheritdoc />
        public void Collide(List<IBoardPiece> pieces)
        {
            for (int i = 0; i < pieces.Count; i++)
            {
                var missile = pieces[i] as Missile;
                if (missile != null && missile.IsAlive && missile.HasReachedTarget)
                {
                    missile.Hit();
                }
            }
        }
    }
}
