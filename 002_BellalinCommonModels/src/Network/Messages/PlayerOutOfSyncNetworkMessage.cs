/*
 * Builds and encodes a board mismatch report. Serialize writes a fixed body after the type byte:
 * the player id, a four-byte tick, a four-byte round id, a length flag and three single bytes. The
 * reading constructor reads the body back in that order before checking the trailing guard.
 */
using System.IO;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// Reports that a player's board differs between two machines: at which tick and board
    /// position, and the two values found there.
    /// </summary>
    public class PlayerOutOfSyncNetworkMessage : NetworkMessage
    {
        /// <summary>
        /// The player whose board differs, which need not be the sender that reports it.
        /// </summary>
        public readonly PlayerId Player;
        public readonly uint Tick;
        public readonly int RoundId;
        public readonly bool IsLengthProblem;
        public readonly byte Position;
        public readonly byte LocalValue;
        public readonly byte NetworkValue;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public PlayerOutOfSyncNetworkMessage(PlayerId sender, BinaryReader reader)
            : base(NetworkMessageType.PlayerOutOfSync, sender)
        {
            Player = new PlayerId(reader);
            Tick = reader.ReadUInt32();
            RoundId = reader.ReadInt32();
            IsLengthProblem = reader.ReadBoolean();
            // Position and the two values are single bytes, so only positions 0 to 255 fit. When
            // IsLengthProblem is set, all three are still written and read.
            Position = reader.ReadByte();
            LocalValue = reader.ReadByte();
            NetworkValue = reader.ReadByte();

            VerifyTrailingGuard(reader);
        }

        public PlayerOutOfSyncNetworkMessage(PlayerId sender, PlayerId player, uint tick, int roundId, bool isLengthProblem, byte position, byte localValue, byte networkValue)
            : base(NetworkMessageType.PlayerOutOfSync, sender)
        {
            this.Player = player;
            this.Tick = tick;
            this.RoundId = roundId;
            this.IsLengthProblem = isLengthProblem;
            this.Position = position;
            this.LocalValue = localValue;
            this.NetworkValue = networkValue;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            Player.Serialize(writer);
            writer.Write(Tick);
            writer.Write(RoundId);
            writer.Write(IsLengthProblem);
            writer.Write(Position);
            writer.Write(LocalValue);
            writer.Write(NetworkValue);

            AddTrailingGuard(writer);
        }
    }
}
