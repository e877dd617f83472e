using System.IO;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// Tells the session service that a game started (in which mode) or stopped (and who won), so
    /// it can follow the game of players that drop out.
    /// </summary>
    public class EventNetworkMessage : NetworkMessage
    {
        public readonly ModeType ModeType;
        public readonly PlayerId LastWinner;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public EventNetworkMessage(NetworkMessageType messageType, PlayerId sender, BinaryReader reader)
            : base(messageType, sender)
        {
            ModeType = (ModeType)reader.ReadByte();
            LastWinner = new PlayerId(reader);

            VerifyTrailingGuard(reader);
        }

        public EventNetworkMessage(NetworkMessageType messageType, ModeType modeType, PlayerId lastWinner)
            : base(messageType, PlayerId.Empty)
        {
            this.ModeType = modeType;
            this.LastWinner = lastWinner;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            writer.Write((byte)ModeType);
            LastWinner.Serialize(writer);

            AddTrailingGuard(writer);
        }
    }
}
