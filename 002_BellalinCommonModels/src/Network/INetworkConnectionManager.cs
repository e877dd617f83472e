namespace Bellalin.Common.Models.Network
{
    using Bellalin.Common.Models.Players;

    /// <summary>
    /// Keeps the platform's peer connections of a network session.
    /// </summary>
    public interface INetworkConnectionManager
    {
        void DisconnectUser(PlayerId playerId);

        void DisconnectAllConnections();
    }
}
