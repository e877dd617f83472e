namespace Bellalin.Common.Models.Network
{
    using Bellalin.Common.Models.Players;

    /// <summary>
    /// Used on platforms whose transport keeps no peer connections of its own, so there is
    /// nothing to close.
    /// </summary>
    public class NullNetworkConnectionManager : INetworkConnectionManager
    {
        public void DisconnectUser(PlayerId playerId)
        {
        }

        public void DisconnectAllConnections()
        {
        }
    }
}
