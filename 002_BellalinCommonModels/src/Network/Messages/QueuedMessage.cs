using System.IO;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// A message sent reliably: it rides along with every window to a peer, stamped with the
    /// state tick it was sent at, until the peer acknowledges that tick.
    /// </summary>
    public class QueuedMessage
    {
        public QueuedMessage(uint tick, NetworkMessage message)
        {
            this.Tick = tick;
            this.Message = message;
        }

        /// <summary>
        /// Reads the tick and then the message, as Serialize writes them.
        /// </summary>
        public QueuedMessage(PlayerId sender, BinaryReader reader, INetworkMessageFactory messageFactory, IPresenceFactory presenceFactory)
        {
            this.Tick = reader.ReadUInt32();
            this.Message = messageFactory.ReadMessage(sender, reader, presenceFactory);
        }

        public uint Tick { get; private set; }

        public NetworkMessage Message { get; private set; }

        /// <summary>
        /// Match actions and out-of-sync reports belong to one round, and are dropped when the
        /// round changes; the other messages describe the session.
        /// </summary>
        public bool IsInGameMessage
        {
            get { return Message.MessageType == NetworkMessageType.MatchAction || Message.MessageType == NetworkMessageType.PlayerOutOfSync; }
        }

        public void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write(Tick);
            Message.Serialize(writer, serializationSettings);
        }
    }
}
