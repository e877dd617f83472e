using System.Collections.Generic;
using System.IO;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Network.Presence;

namespace Bellalin.Common.Models.Players.History
{
    /// <summary>
    /// Networked messages held in tick order. Pruning by tick depends on entries being appended in
    /// non-decreasing tick order.
    /// </summary>
    public class MessageQueue
    {
        List<QueuedMessage> messages;

        /// <summary>
        /// Reads exactly messageCount entries, matching the single count byte written by Serialize.
        /// </summary>
        public MessageQueue(byte messageCount, PlayerId sender, BinaryReader reader,
            INetworkMessageFactory messageFactory, IPresenceFactory presenceFactory)
            : this()
        {
            for (int i = 0; i < messageCount; i++)
            {
                messages.Add(new QueuedMessage(sender, reader, messageFactory, presenceFactory));
            }
        }

        public MessageQueue()
        {
            this.messages = new List<QueuedMessage>();
        }

        public bool IsDirty { get; set; }

        public bool IsEmpty
        {
            get { return messages.Count == 0; }
        }

        public IEnumerable<QueuedMessage> Messages
        {
            get { return messages; }
        }

        public void AddMessage(QueuedMessage message)
        {
            this.messages.Add(message);
            this.IsDirty = true;
        }

        /// <summary>
        /// Deferred iterator: it yields only messages newer than the given tick, and it reads the
        /// list lazily, so changing the queue during enumeration throws.
        /// </summary>
        public IEnumerable<NetworkMessage> ApplyMessages(uint previousHistoryTick)
        {
            for (int i = 0;i < messages.Count;++i)
            {
                if (messages[i].Tick > previousHistoryTick)
                {
                    yield return messages[i].Message;
                }
            }
        }
        
        public void ClearAllMessages()
        {
            messages.Clear();
        }

        /// <summary>
        /// The cursor does not advance after RemoveAt, because the next element shifts into the
        /// current index.
        /// </summary>
        public void ClearInGameMessages()
        {
            int messageCursor = 0;
            while (messageCursor < messages.Count)
            {
                QueuedMessage queuedMessage = messages[messageCursor];
                if (queuedMessage.IsInGameMessage)
                {
                    messages.RemoveAt(messageCursor);
                    continue;
                }
                messageCursor++;
            }
        }

        /// <summary>
        /// Stops at the first message newer than the tick, so any older messages behind it stay
        /// queued if the order is broken.
        /// </summary>
        public void ClearMessagesEqualToOrOlderThan(uint tick)
        {
            // Remove all messages with a tick LESS than (or equal to) than the passed in tick. There's an edge
            // case where a player outright disconnects from a game without sending input to end a tick. It 
            // ends up being harmless
            int messageCursor = 0;
            while (messageCursor < messages.Count)
            {
                QueuedMessage message = messages[messageCursor];
                if (message.Tick > tick)
                {
                    // We've reach messages in the future, and we'll pop these off when the next timer arrives at 
                    // this tick.
                    break;
                }

                messages.RemoveAt(messageCursor);
            }
        }

        public void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            // The count is written as a byte, so more than 255 messages would wrap around and
            // misalign the reader.
            writer.Write((byte)messages.Count);
            foreach (var queuedMessage in messages)
            {
                queuedMessage.Serialize(writer, serializationSettings);
            }
        }
    }
}
