/*
 * Encodes session-level requests and answers in one layout for whichever message type the caller
 * supplies, so every field is written even when that type has no use for it. The reading
 * constructor mirrors Serialize field for field: session id, host, the three parallel arrays, the
 * player limit, an optional settings block behind a presence flag, and the error state with its
 * code. Any change to the order on one side must be made on the other.
 */
using System.IO;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// A message between the game and the session service about a whole session: the requests to
    /// create, join or leave one and to change its members, ranks or settings, and the service's
    /// answers (connected with its players, disconnected with an error, changed data).
    /// </summary>
    public class NetworkSessionNetworkMessage : NetworkMessage
    {
        public readonly SessionId SessionId;
        public readonly PlayerId Host;
        public readonly PlayerId[] Players;
        /// <summary>
        /// The machine of each entry of Players, index for index.
        /// </summary>
        public readonly ulong[] MachineIds;
        public readonly int[] Ranks;
        public readonly int MaxNetworkPlayers;
        public readonly NetworkSessionSettings Settings;
        public readonly SessionState Error;
        public readonly int ErrorCode;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public NetworkSessionNetworkMessage(NetworkMessageType messageType, PlayerId sender, BinaryReader reader)
            : base(messageType, sender)
        {
            // The session id travels as its ulong network id and is rebuilt from it here.
            SessionId = new SessionId(reader.ReadUInt64());
            Host = new PlayerId(reader);
            Players = MessageSerialization.ReadPlayerIds(reader);
            MachineIds = MessageSerialization.ReadULongs(reader);
            Ranks = MessageSerialization.ReadInts(reader);
            // The player limit is one byte on the wire, so values above 255 do not survive the
            // trip.
            MaxNetworkPlayers = reader.ReadByte();
            // A false flag means no settings block follows and Settings stays null. For example, a
            // message built with null settings writes false here and goes straight on to the error
            // byte and the four-byte code.
            if (reader.ReadBoolean())
            {
                int maxTotalPlayers = reader.ReadByte();
                ModeType modeType = (ModeType)reader.ReadByte();
                SessionPrivacy sessionPrivacy = (SessionPrivacy)reader.ReadByte();
                bool treatBotSlotsAsClosed = reader.ReadBoolean();
                // The version string sits between the bools, so this read must stay in exactly
                // this position for the later bytes to line up.
                string version = MessageSerialization.ReadString(reader);
                bool versionMismatch = reader.ReadBoolean();
                Settings = new NetworkSessionSettings(maxTotalPlayers, modeType, sessionPrivacy, treatBotSlotsAsClosed, version, versionMismatch);
            }

            Error = (SessionState)reader.ReadByte();
            ErrorCode = reader.ReadInt32();

            VerifyTrailingGuard(reader);
        }

        public NetworkSessionNetworkMessage(NetworkMessageType messageType, PlayerId sender, SessionId sessionId, PlayerId host, PlayerId[] players, ulong[] machineIds, int[] ranks, int maxNetworkPlayers, NetworkSessionSettings settings, SessionState error, int errorCode)
            : base(messageType, sender)
        {
            this.SessionId = sessionId;
            this.Host = host;
            this.Players = players;
            this.MachineIds = machineIds;
            this.Ranks = ranks;
            this.MaxNetworkPlayers = maxNetworkPlayers;
            this.Settings = settings;
            this.Error = error;
            this.ErrorCode = errorCode;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            writer.Write(SessionId.NetworkId);
            Host.Serialize(writer);
            MessageSerialization.WritePlayerIds(writer, Players);
            MessageSerialization.WriteULongs(writer, MachineIds);
            MessageSerialization.WriteInts(writer, Ranks);
            writer.Write((byte)MaxNetworkPlayers);
            // Writing the flag before the block lets the reader tell an absent block from one
            // whose fields happen to be zero.
            writer.Write(Settings != null);
            if (Settings != null)
            {
                writer.Write((byte)Settings.MaxTotalPlayers);
                writer.Write((byte)Settings.ModeType);
                writer.Write((byte)Settings.SessionPrivacy);
                writer.Write(Settings.TreatBotSlotsAsClosed);
                MessageSerialization.WriteString(writer, Settings.Version);
                writer.Write(Settings.VersionMismatch);
            }

            writer.Write((byte)Error);
            writer.Write(ErrorCode);

            AddTrailingGuard(writer);
        }
    }
}
