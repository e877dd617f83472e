using System.IO;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Sessions;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// A local player's new presence for the platform's friends list.
    /// </summary>
    public class PresenceNetworkMessage : NetworkMessage
    {
        public readonly PresenceData PresenceData;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already. The fields are read in
        /// the order PresenceData.WriteData writes them, and the presence factory rebuilds the
        /// data with its text.
        /// </summary>
        public PresenceNetworkMessage(PlayerId sender, BinaryReader reader, IPresenceFactory presenceFactory)
            : base(NetworkMessageType.NetworkPresenceChange, sender)
        {
            PresenceType presenceType = (PresenceType)reader.ReadByte();
            ModeType modeType = (ModeType)reader.ReadByte();
            int currentScore = reader.ReadInt32();
            SessionState sessionState = (SessionState)reader.ReadByte();
            GameStateType gameStateType = (GameStateType)reader.ReadByte();
            int levelId = reader.ReadInt16();
            int starRating = reader.ReadByte();
            SessionPrivacy sessionPrivacy = (SessionPrivacy)reader.ReadByte();
            int numberOfOpenSlots = reader.ReadByte();
            PresenceData = presenceFactory.CreatePresenceData(sender, presenceType, modeType, currentScore, sessionState, gameStateType, levelId, starRating, sessionPrivacy, numberOfOpenSlots);

            VerifyTrailingGuard(reader);
        }

        public PresenceNetworkMessage(PlayerId sender, PresenceData presenceData)
            : base(NetworkMessageType.NetworkPresenceChange, sender)
        {
            this.PresenceData = presenceData;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            PresenceData.WriteData(writer);

            AddTrailingGuard(writer);
        }
    }
}
