/*
 * Carries one match action, or a client's request to the host, always under the single MatchAction
 * type. Serialize writes the type byte and then the fields in a fixed order. The reading
 * constructor, reached after the factory has consumed that byte, reads them back in the same
 * order, so both sides must change together. GameState and Scores may be null, and they keep that
 * state through the trip by way of MessageSerialization's count headers.
 */
using System.IO;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// A match action between players, or a client's request to the host (a lobby swap). The
    /// target slot is one-based; 0 means no slot.
    /// </summary>
    public class MatchActionNetworkMessage : NetworkMessage
    {
        public readonly PlayerId SourcePlayer;
        public readonly PlayerId TargetPlayer;
        public readonly int TargetSlot;
        public readonly uint Tick;
        public readonly MatchActionType MatchActionType;
        public readonly byte[] GameState;
        public readonly int[] Scores;
        public readonly int RoundId;
        public readonly int AdditionalInfo1;
        public readonly int AdditionalInfo2;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public MatchActionNetworkMessage(PlayerId sender, BinaryReader reader)
            : base(NetworkMessageType.MatchAction, sender)
        {
            SourcePlayer = new PlayerId(reader);
            TargetPlayer = new PlayerId(reader);
            // Read as an unsigned byte, so the slot arrives as 0 to 255 and a 0 keeps its meaning
            // of no slot.
            TargetSlot = reader.ReadByte();
            Tick = reader.ReadUInt32();
            MatchActionType = (MatchActionType)reader.ReadByte();
            // A null game state or score array on the sending side comes back as null here, not as
            // an empty array.
            GameState = MessageSerialization.ReadBytes(reader);
            Scores = MessageSerialization.ReadInts(reader);
            RoundId = reader.ReadInt32();
            AdditionalInfo1 = reader.ReadInt32();
            AdditionalInfo2 = reader.ReadInt32();

            // Runs after the last field is read, matching the guard Serialize appends.
            VerifyTrailingGuard(reader);
        }

        public MatchActionNetworkMessage(PlayerId sender, PlayerId sourcePlayer, PlayerId targetPlayer, int targetSlot, uint tick, MatchActionType matchActionType, byte[] gameState, int[] scores, int roundId, int additionalInfo1, int additionalInfo2)
            : base(NetworkMessageType.MatchAction, sender)
        {
            this.SourcePlayer = sourcePlayer;
            this.TargetPlayer = targetPlayer;
            this.TargetSlot = targetSlot;
            this.Tick = tick;
            this.MatchActionType = matchActionType;
            this.GameState = gameState;
            this.Scores = scores;
            this.RoundId = roundId;
            this.AdditionalInfo1 = additionalInfo1;
            this.AdditionalInfo2 = additionalInfo2;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            SourcePlayer.Serialize(writer);
            TargetPlayer.Serialize(writer);
            // Slots are one-based and few, so one byte holds them.
            writer.Write((byte)TargetSlot);
            writer.Write(Tick);
            // Action types travel as one byte, so only enum values 0 to 255 arrive unchanged.
            writer.Write((byte)MatchActionType);
            MessageSerialization.WriteBytes(writer, GameState);
            MessageSerialization.WriteInts(writer, Scores);
            writer.Write(RoundId);
            writer.Write(AdditionalInfo1);
            writer.Write(AdditionalInfo2);

            AddTrailingGuard(writer);
        }
    }
}
