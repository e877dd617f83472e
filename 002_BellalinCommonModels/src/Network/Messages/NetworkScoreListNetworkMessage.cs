/*
 * Carries a scoreboard outcome and its entries in one message. Serialize writes a header (result
 * state, four-byte scoreboard id, board type, two-byte entry count) and then each entry's bare
 * fields through the entry's WriteFields. The reading constructor reads the same header and
 * rebuilds each entry with the entry's internal reader constructor, which expects no type byte and
 * checks no guard. So only the list as a whole is framed by a type byte and a trailing guard.
 */
using System.Collections.Generic;
using System.IO;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// The answer to a score query or a score upload: the outcome and the page of entries.
    /// </summary>
    public class NetworkScoreListNetworkMessage : NetworkMessage
    {
        public readonly ScoreboardResultState ScoreboardResultState;
        public readonly List<NetworkScoreNetworkMessage> Scores;
        public readonly ScoreboardId ScoreboardId;
        public readonly ScoreboardType ScoreboardType;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public NetworkScoreListNetworkMessage(PlayerId sender, BinaryReader reader)
            : base(NetworkMessageType.NetworkScoreList, sender)
        {
            ScoreboardResultState = (ScoreboardResultState)reader.ReadByte();
            ScoreboardId = (ScoreboardId)reader.ReadInt32();
            ScoreboardType = (ScoreboardType)reader.ReadByte();
            // The two-byte count tells the loop how many bare entries follow. It has to equal the
            // number of WriteFields calls the writer made, or the trailing guard is looked for at
            // the wrong offset.
            int count = reader.ReadUInt16();
            Scores = new List<NetworkScoreNetworkMessage>(count);
            for (int i = 0; i < count; i++)
            {
                Scores.Add(new NetworkScoreNetworkMessage(reader));
            }

            VerifyTrailingGuard(reader);
        }

        /// <summary>
        /// Built with an empty sender; each entry keeps the player it belongs to in its own Player
        /// field.
        /// </summary>
        public NetworkScoreListNetworkMessage(ScoreboardResultState scoreboardResultState, List<NetworkScoreNetworkMessage> scores, ScoreboardId scoreboardId, ScoreboardType scoreboardType)
            : base(NetworkMessageType.NetworkScoreList, PlayerId.Empty)
        {
            this.ScoreboardResultState = scoreboardResultState;
            this.Scores = scores;
            this.ScoreboardId = scoreboardId;
            this.ScoreboardType = scoreboardType;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            writer.Write((byte)ScoreboardResultState);
            writer.Write((int)ScoreboardId);
            writer.Write((byte)ScoreboardType);
            writer.Write((ushort)Scores.Count);
            foreach (NetworkScoreNetworkMessage score in Scores)
            {
                score.WriteFields(writer);
            }

            AddTrailingGuard(writer);
        }
    }
}
