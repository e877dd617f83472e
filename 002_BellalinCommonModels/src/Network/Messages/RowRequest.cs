/*
 * Carries a player's id, fixed at construction, with a settable count of rows to add.
 */
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
    public class RowRequest
    {
        public RowRequest(PlayerId playerId)
        {
            this.PlayerId = playerId;
        }

        public PlayerId PlayerId { get; private set; }

        public uint RowsToAdd { get; set; }
    }
}
