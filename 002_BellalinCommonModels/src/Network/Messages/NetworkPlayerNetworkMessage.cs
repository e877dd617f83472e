using System.IO;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// The session service's news about one player (the sender): connected from a machine,
    /// disconnected (with the host after it), a new name or picture, or a host change.
    /// </summary>
    public class NetworkPlayerNetworkMessage : NetworkMessage
    {
        public readonly ulong MachineId;
        public readonly PlayerId Host;
        public readonly string PlayerName;
        public readonly int Width;
        public readonly int Height;
        /// <summary>
        /// The picture's pixels, four bytes per pixel, or null when the picture is unchanged.
        /// </summary>
        public readonly byte[] Rgba;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public NetworkPlayerNetworkMessage(NetworkMessageType messageType, PlayerId sender, BinaryReader reader)
            : base(messageType, sender)
        {
            MachineId = reader.ReadUInt64();
            Host = new PlayerId(reader);
            PlayerName = MessageSerialization.ReadString(reader);
            Width = reader.ReadUInt16();
            Height = reader.ReadUInt16();
            // A picture can be larger than the two-byte count of other arrays allows.
            int rgbaLength = reader.ReadInt32();
            Rgba = rgbaLength < 0 ? null : reader.ReadBytes(rgbaLength);

            VerifyTrailingGuard(reader);
        }

        public NetworkPlayerNetworkMessage(NetworkMessageType messageType, PlayerId sender, ulong machineId, PlayerId host, string playerName, int width, int height, byte[] rgba)
            : base(messageType, sender)
        {
            this.MachineId = machineId;
            this.Host = host;
            this.PlayerName = playerName;
            this.Width = width;
            this.Height = height;
            this.Rgba = rgba;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            writer.Write(MachineId);
            Host.Serialize(writer);
            MessageSerialization.WriteString(writer, PlayerName);
            writer.Write((ushort)Width);
            writer.Write((ushort)Height);
            writer.Write(Rgba == null ? -1 : Rgba.Length);
            if (Rgba != null)
            {
                writer.Write(Rgba);
            }

            AddTrailingGuard(writer);
        }
    }
}
