/*
 * Encodes a scoreboard page request whose message type is chosen by the caller, so the same fixed
 * body serves both asking and cancelling. The body is 13 bytes between the type byte and the
 * trailing guard: a four-byte scoreboard id, a one-byte type, then the four-byte page offset and
 * page size.
 */
using System.IO;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// Asks for (QueryScores) or withdraws (QueryScoresCancel) one page of a scoreboard, as seen
    /// by the sender.
    /// </summary>
    public class QueryScoresNetworkMessage : NetworkMessage
    {
        public readonly ScoreboardId ScoreboardId;
        public readonly ScoreboardType ScoreboardType;
        public readonly int PageOffset;
        public readonly int PageSize;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public QueryScoresNetworkMessage(NetworkMessageType messageType, PlayerId sender, BinaryReader reader)
            : base(messageType, sender)
        {
            ScoreboardId = (ScoreboardId)reader.ReadInt32();
            ScoreboardType = (ScoreboardType)reader.ReadByte();
            // Offset and size go as full signed ints and are not checked here, so a negative or
            // zero page size reaches the receiver exactly as written.
            PageOffset = reader.ReadInt32();
            PageSize = reader.ReadInt32();

            VerifyTrailingGuard(reader);
        }

        public QueryScoresNetworkMessage(NetworkMessageType messageType, PlayerId sender, ScoreboardId scoreboardId, ScoreboardType scoreboardType, int pageOffset, int pageSize)
            : base(messageType, sender)
        {
            this.ScoreboardId = scoreboardId;
            this.ScoreboardType = scoreboardType;
            this.PageOffset = pageOffset;
            this.PageSize = pageSize;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            writer.Write((int)ScoreboardId);
            writer.Write((byte)ScoreboardType);
            writer.Write(PageOffset);
            writer.Write(PageSize);

            AddTrailingGuard(writer);
        }
    }
}
