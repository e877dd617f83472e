/*
 * Carries a profile's lobby details between machines. The writing constructor picks Introduction
 * or IntroductionWithData depending on whether additionalData is null. Serialize writes the type
 * byte and the fields in a fixed order, and the reading constructor, reached after the factory has
 * consumed that byte, reads them back in the same order. The type alone decides whether an
 * additional data array follows, so reader and writer agree without a separate flag.
 */
using System.IO;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// Introduces a profile of the sender's machine to the other machines: its character, slot,
    /// readiness, rank and unlocks. IntroductionWithData also carries the platform's additional
    /// profile data.
    /// </summary>
    public class IntroductionNetworkMessage : NetworkMessage
    {
        public readonly PlayerId Player;
        public readonly int Character;
        public readonly bool HasSlot;
        public readonly bool IsReady;
        public readonly int RoundJoined;
        public readonly PlatformServicesType PlatformServicesType;
        public readonly int Slot;
        public readonly int Experience;
        public readonly int Handicap;
        public readonly int UnlockedAvatars;
        public readonly byte[] AdditionalData;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public IntroductionNetworkMessage(NetworkMessageType messageType, PlayerId sender, BinaryReader reader)
            : base(messageType, sender)
        {
            Player = new PlayerId(reader);
            // Character travels as one unsigned byte, so only values 0 to 255 arrive unchanged;
            // the byte is widened back to int here.
            Character = reader.ReadByte();
            HasSlot = reader.ReadBoolean();
            IsReady = reader.ReadBoolean();
            RoundJoined = reader.ReadInt32();
            PlatformServicesType = (PlatformServicesType)reader.ReadByte();
            // Slot is read as a signed byte, so a slot of -1 comes back as -1 rather than 255.
            // Slots are limited to -128 through 127.
            Slot = reader.ReadSByte();
            Experience = reader.ReadInt32();
            Handicap = reader.ReadInt32();
            UnlockedAvatars = reader.ReadInt32();
            // For plain Introduction nothing follows the avatars, and AdditionalData stays null.
            AdditionalData = messageType == NetworkMessageType.IntroductionWithData ? MessageSerialization.ReadBytes(reader) : null;

            VerifyTrailingGuard(reader);
        }

        /// <summary>
        /// An empty array still counts as data. It selects IntroductionWithData and is written with
        /// a count header of 1, so it arrives as an empty array rather than null.
        /// </summary>
        public IntroductionNetworkMessage(PlayerId sender, PlayerId player, int character, bool hasSlot, bool isReady, int roundJoined, PlatformServicesType platformServicesType, int slot, int experience, int handicap, int unlockedAvatars, byte[] additionalData)
            : base(additionalData != null ? NetworkMessageType.IntroductionWithData : NetworkMessageType.Introduction, sender)
        {
            this.Player = player;
            this.Character = character;
            this.HasSlot = hasSlot;
            this.IsReady = isReady;
            this.RoundJoined = roundJoined;
            this.PlatformServicesType = platformServicesType;
            this.Slot = slot;
            this.Experience = experience;
            this.Handicap = handicap;
            this.UnlockedAvatars = unlockedAvatars;
            this.AdditionalData = additionalData;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            Player.Serialize(writer);
            // Characters and platform types travel as one byte; a slot of -1 (none) as a signed
            // byte.
            writer.Write((byte)Character);
            writer.Write(HasSlot);
            writer.Write(IsReady);
            writer.Write(RoundJoined);
            writer.Write((byte)PlatformServicesType);
            writer.Write((sbyte)Slot);
            writer.Write(Experience);
            writer.Write(Handicap);
            writer.Write(UnlockedAvatars);
            // Checks the type rather than the field, so the writer emits exactly what the reading
            // constructor expects for that type.
            if (MessageType == NetworkMessageType.IntroductionWithData)
            {
                MessageSerialization.WriteBytes(writer, AdditionalData);
            }

            // Must stay the last write, matching VerifyTrailingGuard at the end of the reading
            // constructor.
            AddTrailingGuard(writer);
        }
    }
}
