namespace Bellalin.Common.Models.Network
{
    using System;

    using Bellalin.Common.Models.Network.Messages;
    using Bellalin.Common.Models.Players;

    /// <summary>
    /// Carries network messages: service messages go to the platform's servers, direct messages
    /// to one player's machine. Received messages are raised through MessageReceived during
    /// Update.
    /// </summary>
    public interface INetworkTransport
    {
        event EventHandler<NetworkMessageEventArgs> MessageReceived;

        void SendServiceMessage(NetworkMessage message);

        void SendDirectMessage(NetworkMessage message, PlayerId playerId);

        void Update(float elapsedTime);
    }
}
