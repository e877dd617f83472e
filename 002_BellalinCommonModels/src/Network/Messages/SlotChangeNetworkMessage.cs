/*
 * Sends per-slot player ids, character numbers and joined rounds as three parallel arrays.
 * Serialize writes the type byte, a one-byte slot count, then for each slot the id, the character
 * as one byte and the round as a 32-bit int, and finally the trailing guard. The reading
 * constructor starts after the type byte, so the caller must already have consumed it.
 */
using System.IO;
using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
    public class SlotChangeNetworkMessage : NetworkMessage
    {
        public readonly PlayerId[] PlayerIds;
        public readonly int[] Characters;
        public readonly int[] RoundJoined;

        public SlotChangeNetworkMessage(PlayerId sender, BinaryReader reader)
            : base(NetworkMessageType.SlotChange, sender)
        {
            byte length = reader.ReadByte();
            PlayerIds = new PlayerId[length];
            Characters = new int[length];
            RoundJoined = new int[length];

            for (int i = 0; i < length; i++)
            {
                PlayerIds[i] = new PlayerId(reader);
                Characters[i] = (int)reader.ReadByte();
                RoundJoined[i] = reader.ReadInt32();
            }

            // Throws MissingFieldException when the last byte read is not this type's guard,
            // meaning the bytes did not follow the layout Serialize writes.
            VerifyTrailingGuard(reader);
        }

        /// <summary>
        /// Keeps the given arrays as they are; Serialize indexes all three by the same slot, so
        /// they must have equal lengths.
        /// </summary>
        public SlotChangeNetworkMessage(
            PlayerId sender,
            PlayerId[] playerIds,
            int[] characters,
            int[] roundJoined)
            : base(NetworkMessageType.SlotChange, sender)
        {
            this.PlayerIds = playerIds;
            this.Characters = characters;
            this.RoundJoined = roundJoined;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            byte length = (byte)PlayerIds.Length;
            writer.Write(length);

            for (int i = 0; i < length; i++)
            {
                PlayerIds[i].Serialize(writer);
                writer.Write((byte)Characters[i]);
                writer.Write(RoundJoined[i]);
            }

            AddTrailingGuard(writer);
        }
    }
}
