using System.IO;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// Compressed voice from the sender's microphone, sent on its own when there is nothing else
    /// to carry it.
    /// </summary>
    public class VoiceDataNetworkMessage : NetworkMessage
    {
        public readonly uint CompressedDataSize;
        public readonly byte[] CompressedData;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public VoiceDataNetworkMessage(PlayerId sender, BinaryReader reader)
            : base(NetworkMessageType.VoiceData, sender)
        {
            CompressedData = ReadVoiceData(reader, out CompressedDataSize);

            VerifyTrailingGuard(reader);
        }

        /// <summary>
        /// Only the first compressedDataSize bytes of compressedData are sent.
        /// </summary>
        public VoiceDataNetworkMessage(PlayerId sender, uint compressedDataSize, byte[] compressedData)
            : base(NetworkMessageType.VoiceData, sender)
        {
            this.CompressedDataSize = compressedDataSize;
            this.CompressedData = compressedData;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            WriteVoiceData(writer, CompressedDataSize, CompressedData);

            AddTrailingGuard(writer);
        }

        /// <summary>
        /// Writes a two-byte length and that many bytes of voice.
        /// </summary>
        public static void WriteVoiceData(BinaryWriter writer, uint compressedDataSize, byte[] compressedData)
        {
            writer.Write((ushort)compressedDataSize);
            if (compressedDataSize > 0)
            {
                writer.Write(compressedData, 0, (int)compressedDataSize);
            }
        }

        public static byte[] ReadVoiceData(BinaryReader reader, out uint compressedDataSize)
        {
            compressedDataSize = reader.ReadUInt16();
            return reader.ReadBytes((int)compressedDataSize);
        }
    }
}
