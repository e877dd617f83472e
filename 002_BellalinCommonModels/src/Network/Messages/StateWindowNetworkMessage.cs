/*
 * Carries one machine's session state over the wire. The reading constructor and Serialize walk
 * the same field order, so a change to either must be mirrored in the other or every later field
 * is misread. The layout is: the type byte, four 32-bit values, a count followed by that many
 * nested messages, the reliable queue, a voice block with a two-byte length, and then the trailing
 * guard.
 */
using System.Collections.Generic;
using System.IO;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.History;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// The session state one machine sends another (introductions, slots, settings, round state),
    /// with its state acks, the reliable message queue and any voice.
    /// </summary>
    public class StateWindowNetworkMessage : NetworkMessage
    {
        public readonly uint StateAckAck;
        public readonly uint StateAckTick;
        public readonly uint StateHistoryTick;
        public readonly int RoundId;
        public readonly List<NetworkMessage> StateMessages;
        public readonly MessageQueue MessageQueue;
        public readonly uint CompressedDataSize;
        public readonly byte[] CompressedData;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public StateWindowNetworkMessage(NetworkMessageType messageType, PlayerId sender, BinaryReader reader, INetworkMessageFactory messageFactory, IPresenceFactory presenceFactory)
            : base(messageType, sender)
        {
            StateAckAck = reader.ReadUInt32();
            StateAckTick = reader.ReadUInt32();
            StateHistoryTick = reader.ReadUInt32();
            RoundId = reader.ReadInt32();

            // A negative count marks a list that was null on the sending side, so StateMessages
            // stays null here rather than empty.
            int count = MessageSerialization.ReadCount(reader);
            if (count >= 0)
            {
                StateMessages = new List<NetworkMessage>(count);
                for (int i = 0; i < count; i++)
                {
                    // Nested messages sit back to back with nothing between them, so each must
                    // consume exactly the bytes its own Serialize wrote.
                    StateMessages.Add(messageFactory.ReadMessage(sender, reader, presenceFactory));
                }
            }

            // The queue is always built here from a leading byte. A sender with no queue writes a
            // lone zero byte in this place, so the receiver gets a queue made from 0 instead of
            // null.
            MessageQueue = new MessageQueue(reader.ReadByte(), sender, reader, messageFactory, presenceFactory);
            CompressedData = VoiceDataNetworkMessage.ReadVoiceData(reader, out CompressedDataSize);

            VerifyTrailingGuard(reader);
        }

        /// <summary>
        /// The state messages are copied, because the caller reuses its list.
        /// </summary>
        public StateWindowNetworkMessage(PlayerId sender, uint stateAckAck, uint stateAckTick, uint stateHistoryTick, int roundId, List<NetworkMessage> stateMessages, MessageQueue messageQueue, uint compressedDataSize, byte[] compressedData)
            : base(compressedDataSize > 0 ? NetworkMessageType.StateWindowWithVoiceData : NetworkMessageType.StateWindow, sender)
        {
            this.StateAckAck = stateAckAck;
            this.StateAckTick = stateAckTick;
            this.StateHistoryTick = stateHistoryTick;
            this.RoundId = roundId;
            // The copy means later changes to the caller's list leave this message unchanged; a
            // null list stays null and Serialize sends it as count -1.
            this.StateMessages = stateMessages != null ? new List<NetworkMessage>(stateMessages) : null;
            this.MessageQueue = messageQueue;
            // A nonzero size is what picked StateWindowWithVoiceData over StateWindow in the base
            // call. For example, 120 gives the voice type, and Serialize then writes length 120
            // followed by the first 120 bytes.
            this.CompressedDataSize = compressedDataSize;
            this.CompressedData = compressedData;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            writer.Write(StateAckAck);
            writer.Write(StateAckTick);
            writer.Write(StateHistoryTick);
            writer.Write(RoundId);

            MessageSerialization.WriteCount(writer, StateMessages == null ? -1 : StateMessages.Count);
            if (StateMessages != null)
            {
                foreach (NetworkMessage stateMessage in StateMessages)
                {
                    stateMessage.Serialize(writer, serializationSettings);
                }
            }

            if (MessageQueue != null)
            {
                MessageQueue.Serialize(writer, serializationSettings);
            }
            else
            {
                writer.Write((byte)0);
            }

            VoiceDataNetworkMessage.WriteVoiceData(writer, CompressedDataSize, CompressedData);

            // The guard goes after the voice bytes, and the reader checks it at the same point,
            // once every earlier field has been consumed.
            AddTrailingGuard(writer);
        }
    }
}
