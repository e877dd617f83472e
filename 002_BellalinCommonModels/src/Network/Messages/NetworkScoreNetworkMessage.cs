/*
 * Encodes one scoreboard entry in two framings. As a standalone AddScore message, Serialize wraps
 * WriteFields in the type byte and trailing guard, and the public reading constructor checks that
 * guard. Inside a score list, the list calls WriteFields directly and reads entries with the
 * internal constructor, which neither expects a type byte nor checks a guard. Both readers share
 * ReadFields, so there is one read layout and one write layout, and the two must stay in step.
 */
using System.IO;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// One scoreboard entry: sent to add a score, and as an entry of a score list.
    /// </summary>
    public class NetworkScoreNetworkMessage : NetworkMessage
    {
        public readonly PlayerId Player;
        public readonly int Character;
        public readonly PlatformServicesType PlatformType;
        public readonly ScoreboardId ScoreboardId;
        public readonly int Rank;
        public readonly int Score;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public NetworkScoreNetworkMessage(PlayerId sender, BinaryReader reader)
            : base(NetworkMessageType.AddScore, sender)
        {
            // Readonly fields can only be set in a constructor, so they are handed to ReadFields
            // as out arguments rather than assigned inside it.
            ReadFields(reader, out Player, out Character, out PlatformType, out ScoreboardId, out Rank, out Score);

            VerifyTrailingGuard(reader);
        }

        public NetworkScoreNetworkMessage(PlayerId player, int character, PlatformServicesType platformType, ScoreboardId scoreboardId, int rank, int score)
            : base(NetworkMessageType.AddScore, player)
        {
            this.Player = player;
            this.Character = character;
            this.PlatformType = platformType;
            this.ScoreboardId = scoreboardId;
            this.Rank = rank;
            this.Score = score;
        }

        /// <summary>
        /// An entry read from inside a score list, which carries no type byte or guard of its own.
        /// </summary>
        internal NetworkScoreNetworkMessage(BinaryReader reader)
            : base(NetworkMessageType.AddScore, PlayerId.Empty)
        {
            ReadFields(reader, out Player, out Character, out PlatformType, out ScoreboardId, out Rank, out Score);
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            WriteFields(writer);

            AddTrailingGuard(writer);
        }

        internal void WriteFields(BinaryWriter writer)
        {
            Player.Serialize(writer);
            // Character and platform take one byte each, so only values 0 to 255 come back
            // unchanged. With the four-byte scoreboard id, rank and score, an entry is 14 bytes
            // after the player id.
            writer.Write((byte)Character);
            writer.Write((byte)PlatformType);
            writer.Write((int)ScoreboardId);
            writer.Write(Rank);
            writer.Write(Score);
        }

        private static void ReadFields(BinaryReader reader, out PlayerId player, out int character, out PlatformServicesType platformType, out ScoreboardId scoreboardId, out int rank, out int score)
        {
            player = new PlayerId(reader);
            character = reader.ReadByte();
            platformType = (PlatformServicesType)reader.ReadByte();
            scoreboardId = (ScoreboardId)reader.ReadInt32();
            rank = reader.ReadInt32();
            score = reader.ReadInt32();
        }
    }
}
