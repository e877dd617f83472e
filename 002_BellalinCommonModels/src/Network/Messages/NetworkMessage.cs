/*
 * Base for network messages, holding the local receive time, the message type and the sender. A
 * subclass's Serialize writes its payload and ends with AddTrailingGuard. Its reading constructor
 * reads the same payload and then calls VerifyTrailingGuard, which throws if the guard byte does
 * not match this message's type.
 */
using System;
using System.IO;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
    public abstract class NetworkMessage
    {
        public static readonly int MaxMessageLength = 1024;

        public static readonly NetworkMessageSerializationSettings DefaultSerializationSettings =
            new NetworkMessageSerializationSettings(MaxMessageLength);

        public readonly DateTime LocalTimeReceived;
        public readonly NetworkMessageType MessageType;
        public readonly PlayerId Sender;

        protected NetworkMessage(NetworkMessageType messageType, PlayerId sender)
        {
            LocalTimeReceived = DateTime.Now;
            MessageType = messageType;
            Sender = sender;
        }

        public abstract void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings);

        protected void AddTrailingGuard(BinaryWriter writer)
        {
            // The guard is the type value plus one, so a stray type byte is not mistaken for it;
            // byte arithmetic wraps, so type 255 is written as 0 and still reads back as 255.
            writer.Write((byte)((byte)MessageType + 1));
        }

        protected void VerifyTrailingGuard(BinaryReader reader)
        {
            NetworkMessageType actual = (NetworkMessageType)(byte)(reader.ReadByte() - 1);

            if (actual != MessageType)
            {
                throw new MissingFieldException(string.Format("Expected: {0} Actual:{1}", MessageType, actual));
            }
        }
    }
}
