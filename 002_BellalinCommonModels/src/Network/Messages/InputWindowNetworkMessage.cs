/*
 * Packs one machine's input window for a round into bytes and reads it back. The writing
 * constructor stores the fields and derives the message type from the voice size, game state and
 * scores. Serialize writes the type byte and then every field in a fixed order. The reading
 * constructor runs after the factory has consumed that type byte, reads the same fields in the
 * same order and finishes by checking the trailing guard. Reading and writing are separate code
 * paths, so any field that is added, removed or resized must change in both at the same position.
 */
using System.IO;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.History;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// What one machine sends another during a round: the input history of its players, its acks
    /// of the other machine's history, row requests, the reliable message queue and, when there is
    /// some, voice, a board's game state or synchronized stats. The ticks work in pairs: AckTick
    /// and StateAckTick acknowledge the receiver's ticks, AckAck and StateAckAck acknowledge the
    /// receiver's acks.
    /// </summary>
    public class InputWindowNetworkMessage : NetworkMessage
    {
        public readonly PlayerId Player;
        public readonly int RoundId;
        public readonly uint AckAck;
        public readonly uint AckTick;
        public readonly uint HistoryTick;
        public readonly HistoryAck[] HistoryAcks;
        public readonly HistoryWindow[] HistoryWindows;
        public readonly RowRequest[] RowRequests;
        public readonly MessageQueue MessageQueue;
        /// <summary>
        /// A nonzero size is what makes GetMessageType pick one of the voice types.
        /// </summary>
        public readonly uint CompressedDataSize;
        public readonly byte[] CompressedData;
        public readonly PlayerId GameStatePlayer;
        /// <summary>
        /// Null or non-null here decides whether the type names a game state.
        /// </summary>
        public readonly byte[] GameState;
        /// <summary>
        /// Written and read in every message, but it only decides the type when there is neither
        /// voice nor a game state.
        /// </summary>
        public readonly int[] Scores;
        public readonly uint StateAckAck;
        public readonly uint StateAckTick;
        public readonly uint StateHistoryTick;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public InputWindowNetworkMessage(NetworkMessageType messageType, PlayerId sender, BinaryReader reader, INetworkMessageFactory messageFactory, IPresenceFactory presenceFactory)
            : base(messageType, sender)
        {
            // Fields are read in exactly the order Serialize writes them. The type byte is not
            // read here because ReadMessage consumed it to choose this constructor.
            Player = new PlayerId(reader);
            RoundId = reader.ReadInt32();
            AckAck = reader.ReadUInt32();
            AckTick = reader.ReadUInt32();
            HistoryTick = reader.ReadUInt32();

            // A count of -1 means the sender's array was null, so HistoryAcks stays null rather
            // than empty. A count of 0 gives an empty array.
            int ackCount = MessageSerialization.ReadCount(reader);
            if (ackCount >= 0)
            {
                HistoryAcks = new HistoryAck[ackCount];
                for (int i = 0; i < ackCount; i++)
                {
                    HistoryAck historyAck = new HistoryAck(new PlayerId(reader));
                    historyAck.HistoryEntry = reader.ReadByte();
                    historyAck.HistoryPosition = reader.ReadUInt32();
                    historyAck.HistorySeen = reader.ReadBoolean();
                    HistoryAcks[i] = historyAck;
                }
            }

            // Like the acks, a null window array on the sending side leaves HistoryWindows null
            // here.
            int windowCount = MessageSerialization.ReadCount(reader);
            if (windowCount >= 0)
            {
                HistoryWindows = new HistoryWindow[windowCount];
                for (int i = 0; i < windowCount; i++)
                {
                    PlayerId player = new PlayerId(reader);
                    uint historyPositionStart = reader.ReadUInt32();
                    // The length is kept as a uint but travels as two bytes, so it arrives in the
                    // range 0 to 65535.
                    uint historyDataLength = reader.ReadUInt16();
                    // The window's bytes arrive on their own, so they start at index 0.
                    HistoryWindows[i] = new HistoryWindow(player, historyPositionStart, historyDataLength, reader.ReadBytes((int)historyDataLength));
                }
            }

            // Each request is followed directly by its row count; a null array on the sending side
            // leaves RowRequests null.
            int rowRequestCount = MessageSerialization.ReadCount(reader);
            if (rowRequestCount >= 0)
            {
                RowRequests = new RowRequest[rowRequestCount];
                for (int i = 0; i < rowRequestCount; i++)
                {
                    RowRequests[i] = new RowRequest(new PlayerId(reader));
                    RowRequests[i].RowsToAdd = reader.ReadUInt32();
                }
            }

            // The reading side always builds a MessageQueue, even when the sender had none. The
            // byte read here goes to the queue's constructor as its first value, and it matches
            // the single zero byte that Serialize writes for a null queue. Both factories are
            // passed on with it.
            MessageQueue = new MessageQueue(reader.ReadByte(), sender, reader, messageFactory, presenceFactory);
            // VoiceDataNetworkMessage owns this layout and returns the size through the out
            // parameter, so this call must stay paired with WriteVoiceData in Serialize.
            CompressedData = VoiceDataNetworkMessage.ReadVoiceData(reader, out CompressedDataSize);
            // The game state's player is on the wire in every input window, even when GameState is
            // null.
            GameStatePlayer = new PlayerId(reader);
            GameState = MessageSerialization.ReadBytes(reader);
            Scores = MessageSerialization.ReadInts(reader);
            StateAckAck = reader.ReadUInt32();
            StateAckTick = reader.ReadUInt32();
            StateHistoryTick = reader.ReadUInt32();

            // Checks the guard that AddTrailingGuard writes last, after every field has been read.
            VerifyTrailingGuard(reader);
        }

        /// <summary>
        /// No type is passed in; it is derived from the content, so the type byte can never
        /// disagree with what the window carries.
        /// </summary>
        public InputWindowNetworkMessage(PlayerId sender, PlayerId player, int roundId, uint ackAck, uint ackTick, uint historyTick, HistoryAck[] historyAcks, HistoryWindow[] historyWindows, RowRequest[] rowRequests, MessageQueue messageQueue, uint compressedDataSize, byte[] compressedData, PlayerId gameStatePlayer, byte[] gameState, int[] scores, uint stateAckAck, uint stateAckTick, uint stateHistoryTick)
            : base(GetMessageType(compressedDataSize, gameState, scores), sender)
        {
            this.Player = player;
            this.RoundId = roundId;
            this.AckAck = ackAck;
            this.AckTick = ackTick;
            this.HistoryTick = historyTick;
            this.HistoryAcks = historyAcks;
            this.HistoryWindows = historyWindows;
            this.RowRequests = rowRequests;
            this.MessageQueue = messageQueue;
            this.CompressedDataSize = compressedDataSize;
            this.CompressedData = compressedData;
            this.GameStatePlayer = gameStatePlayer;
            this.GameState = gameState;
            this.Scores = scores;
            this.StateAckAck = stateAckAck;
            this.StateAckTick = stateAckTick;
            this.StateHistoryTick = stateHistoryTick;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            // The type byte goes first because ReadMessage reads it to choose the reading
            // constructor, which then reads everything after it.
            writer.Write((byte)MessageType);

            Player.Serialize(writer);
            writer.Write(RoundId);
            writer.Write(AckAck);
            writer.Write(AckTick);
            writer.Write(HistoryTick);

            // A null array is written as -1, which WriteCount turns into a header the reader maps
            // back to null.
            MessageSerialization.WriteCount(writer, HistoryAcks == null ? -1 : HistoryAcks.Length);
            if (HistoryAcks != null)
            {
                foreach (HistoryAck historyAck in HistoryAcks)
                {
                    historyAck.PlayerId.Serialize(writer);
                    writer.Write(historyAck.HistoryEntry);
                    writer.Write(historyAck.HistoryPosition);
                    writer.Write(historyAck.HistorySeen);
                }
            }

            MessageSerialization.WriteCount(writer, HistoryWindows == null ? -1 : HistoryWindows.Length);
            if (HistoryWindows != null)
            {
                foreach (HistoryWindow historyWindow in HistoryWindows)
                {
                    // Only the window's part of the history buffer is sent.
                    historyWindow.Player.Serialize(writer);
                    writer.Write(historyWindow.HistoryPositionStart);
                    // The length is cast to two bytes, so a window must hold at most 65535 bytes
                    // to read back as sent.
                    writer.Write((ushort)historyWindow.HistoryDataLength);
                    // HistoryPositionStart serves both as the window's position and as the offset
                    // into HistoryData, so HistoryData here is the whole buffer. For example, a
                    // start of 100 and a length of 20 sends bytes 100 to 119.
                    writer.Write(historyWindow.HistoryData, (int)historyWindow.HistoryPositionStart, (int)historyWindow.HistoryDataLength);
                }
            }

            MessageSerialization.WriteCount(writer, RowRequests == null ? -1 : RowRequests.Length);
            if (RowRequests != null)
            {
                foreach (RowRequest rowRequest in RowRequests)
                {
                    rowRequest.PlayerId.Serialize(writer);
                    writer.Write(rowRequest.RowsToAdd);
                }
            }

            // The reading constructor always consumes a queue, so a missing one still needs its
            // placeholder byte.
            if (MessageQueue != null)
            {
                MessageQueue.Serialize(writer, serializationSettings);
            }
            else
            {
                writer.Write((byte)0);
            }

            VoiceDataNetworkMessage.WriteVoiceData(writer, CompressedDataSize, CompressedData);
            GameStatePlayer.Serialize(writer);
            MessageSerialization.WriteBytes(writer, GameState);
            MessageSerialization.WriteInts(writer, Scores);
            writer.Write(StateAckAck);
            writer.Write(StateAckTick);
            writer.Write(StateHistoryTick);

            // Must stay the last write, since the reading constructor verifies the guard only
            // after its final field.
            AddTrailingGuard(writer);
        }

        /// <summary>
        /// The type tells the receiver what the window carries besides input: voice, a game state,
        /// both, or stats.
        /// </summary>
        private static NetworkMessageType GetMessageType(uint compressedDataSize, byte[] gameState, int[] scores)
        {
            // Voice is checked first. A size of 10 with a game state gives
            // InputWindowWithVoiceDataAndGameState, and the same size with no game state gives
            // InputWindowWithVoiceData, whatever the scores are.
            if (compressedDataSize > 0)
            {
                return gameState != null ? NetworkMessageType.InputWindowWithVoiceDataAndGameState : NetworkMessageType.InputWindowWithVoiceData;
            }

            if (gameState != null)
            {
                return NetworkMessageType.InputWindowWithGameState;
            }

            // Stats only show in the type when neither voice nor a game state is present. Every
            // input window type shares the same wire layout, since reading and writing cover all
            // fields whatever the type.
            return scores != null ? NetworkMessageType.InputWindowWithStats : NetworkMessageType.InputWindow;
        }
    }
}
