using System.IO;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// Tells the machines of a session that a player (with its machine's guests) has left.
    /// </summary>
    public class RemoveProfileNetworkMessage : NetworkMessage
    {
        public readonly PlayerId Player;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public RemoveProfileNetworkMessage(PlayerId sender, BinaryReader reader)
            : base(NetworkMessageType.RemoveProfile, sender)
        {
            Player = new PlayerId(reader);

            VerifyTrailingGuard(reader);
        }

        public RemoveProfileNetworkMessage(PlayerId sender, PlayerId player)
            : base(NetworkMessageType.RemoveProfile, sender)
        {
            this.Player = player;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            Player.Serialize(writer);

            AddTrailingGuard(writer);
        }
    }
}
