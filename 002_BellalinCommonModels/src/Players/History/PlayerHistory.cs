/*
 * Keeps one player's log for the current round as bytes in a fixed 4096-byte buffer. Each entry is
 * one type byte, whose bits under HistoryType.Position carry a column, count, flag or player
 * index, and some entries are followed by little-endian payload bytes. The Record methods append
 * local events, merge runs of moves, row additions and empty markers, and set IsDirty.
 * ApplyRemoteData copies a received slice into the same buffer at a given offset and yields a
 * HistoryAction for each entry that differs from the byte already there. LastResetPosition holds
 * the index of the latest reset, defeat or checkpoint, and changing RoundId empties the log.
 */
using System.Collections.Generic;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;

namespace Bellalin.Common.Models.Players.History
{
    public sealed class PlayerHistory : IPlayerHistory
    {
        /// <summary>
        /// Defeat scores are stored in steps of 5. RecordDefeat divides by it before packing into
        /// four bits, and ApplyRemoteData multiplies back, so 42 comes back as 40, and anything
        /// from 75 up saturates at 15, which is read back as 75.
        /// </summary>
        private static readonly int PlayerDefeatedScoreScale = 5;

        private int roundId;
        /// <summary>
        /// Set by every yield in ApplyRemoteData. While it is still false at the end of an
        /// ApplyRemoteData call, one None action flagged as first is yielded, so that happens at
        /// most once between ClearHistory calls.
        /// </summary>
        private bool inputSeen;
        /// <summary>
        /// Ensures only the first playing entry seen since the last ClearHistory gets the
        /// first-playing-action flag. Playing entries are AddRows, checkpoints, puzzle segments and
        /// firing moves.
        /// </summary>
        private bool playingActionSeen;

        public PlayerHistory()
        {
            roundId = 0;
            // The Record methods never grow this buffer, so a write past index 4095 throws
            // IndexOutOfRangeException.
            HistoryData = new byte[4096];
            HistoryData[0] = (byte)0; //NoAction;
            ResetPuzzleResetsBoard = true;
        }

        public byte[] HistoryData { get; private set; }

        /// <summary>
        /// Count of valid bytes and also the index where the next entry is written. ApplyRemoteData
        /// can raise it past anything written locally.
        /// </summary>
        public uint HistoryDataUsed { get; private set; }

        public uint HistoryTick { get; set; }

        /// <summary>
        /// Index of the most recent ResetPuzzle (when ResetPuzzleResetsBoard is set), defeat or
        /// checkpoint, whether it was recorded locally or applied from remote data.
        /// </summary>
        public uint LastResetPosition { get; private set; }

        /// <summary>
        /// Set by the Record methods and ApplyRemoteData leaves it alone. Within this class only
        /// ClearHistory sets it back to false.
        /// </summary>
        public bool IsDirty { get; set; }

        public int RoundId
        {
            get { return roundId; }

            set
            {
                // Only an actual change clears the log, so assigning the current id keeps it.
                // ClearHistory runs before the new id is stored.
                if (roundId != value)
                {
                    ClearHistory();
                    roundId = value;
                }
            }
        }

        public bool IsOutOfSync { get; set; }

        /// <summary>
        /// When false, ResetPuzzle entries are still logged but leave LastResetPosition where it
        /// was, both locally and in ApplyRemoteData.
        /// </summary>
        public bool ResetPuzzleResetsBoard { get; set; }

        public void ClearHistory()
        {
            IsDirty = false;
            IsOutOfSync = false;
            HistoryDataUsed = 0;
            // Only the first byte is rewritten. Older bytes stay in the buffer beyond
            // HistoryDataUsed, and ApplyRemoteData treats positions there as 0 when checking for
            // duplicates.
            HistoryData[0] = (byte)HistoryType.None; // _NoAction;
            HistoryTick = 0;
            LastResetPosition = 0;
            inputSeen = false;
            playingActionSeen = false;
            ResetPuzzleResetsBoard = true;
        }

        /// <summary>
        /// Encodes a single action as one byte: a base type chosen from the fire flags, plus the
        /// column index.
        /// </summary>
        public void RecordAction(ActionType action)
        {
            // Stays None, and nothing is recorded, unless the masked action is exactly one column
            // or exactly ResetPuzzle. Two columns, a column plus ResetPuzzle, or no column all
            // fall through the switch.
            var localType = HistoryType.None;
            // Start with a move, add in the possibly succeeding actions after moving.
            HistoryType historyAction = action.Matches(ActionType.FireAndMiss) ? HistoryType.MoveAndMiss : action.Matches(ActionType.FireAndWhiff) ? HistoryType.MoveAndWhiff : action.Matches(ActionType.Fire) ? HistoryType.MoveAndFire : HistoryType.Move;
            // The flag tests above check miss, then whiff, then fire, so a FireAndMiss action
            // becomes MoveAndMiss even if Fire is also set. Adding the column index then gives,
            // for ActOnColumn3 with Fire, MoveAndFire + 2. ApplyRemoteData reads that 2 back from
            // the position bits.
            switch (action & (ActionType.ActOnColumn1 | ActionType.ActOnColumn2 | ActionType.ActOnColumn3 | ActionType.ActOnColumn4 | ActionType.ActOnColumn5 | ActionType.ActOnColumn6 | ActionType.ActOnColumn7 | ActionType.ResetPuzzle))
            {
                case ActionType.ActOnColumn1: localType = historyAction; break;
                case ActionType.ActOnColumn2: localType = historyAction + 1; break;
                case ActionType.ActOnColumn3: localType = historyAction + 2; break;
                case ActionType.ActOnColumn4: localType = historyAction + 3; break;
                case ActionType.ActOnColumn5: localType = historyAction + 4; break;
                case ActionType.ActOnColumn6: localType = historyAction + 5; break;
                case ActionType.ActOnColumn7: localType = historyAction + 6; break;
                case ActionType.ResetPuzzle: localType = HistoryType.ResetPuzzle; break;
            }

            if (localType != HistoryType.None)
            {
                uint historyPosition = HistoryDataUsed;
                if (historyPosition > 0)
                {
                    var previous = (HistoryType)HistoryData[historyPosition - 1];
                    // A trailing plain Move or None entry is overwritten instead of followed. A
                    // run of non-firing moves therefore keeps only the last column, while a move
                    // that fired is never replaced.
                    if ((previous & HistoryType.Payload) == HistoryType.Move || previous == HistoryType.None)
                    {
                        --historyPosition;
                    }
                }

                if ((localType == HistoryType.ResetPuzzle) && ResetPuzzleResetsBoard)
                {
                    // This is the slot the reset actually lands in, after any step back over a
                    // Move or None.
                    LastResetPosition = historyPosition;
                }

                HistoryData[historyPosition] = (byte)localType;
                HistoryDataUsed = historyPosition + 1;

                IsDirty = true;
            }
        }

        /// <summary>
        /// Writes 8 bytes for a real checkpoint: the type byte, both slots and a 4-byte seed. It
        /// writes 1 byte when CheckpointType is None. The CheckpointType value itself is not
        /// stored, only whether it is None.
        /// </summary>
        public void RecordCheckpoint(int playerPosition, CheckpointInfo info)
        {
            // Any checkpoint sets the last reset position to be after it, so that we replay all actions after the checkpoint even if earlier ones are included.
            uint historyPosition = HistoryDataUsed;
            // Taken before anything is written, so this is the index where the checkpoint bytes
            // begin.
            LastResetPosition = historyPosition;
            if (info.CheckpointType != CheckpointType.None)
            {
                // A virtual pattern adds 1 to the type byte, which ApplyRemoteData reads back
                // through the position bits.
                HistoryData[historyPosition++] = (byte)(HistoryType.BonusCheckpoint + (info.IsPatternVirtual ? 1 : 0));
                HistoryData[historyPosition++] = info.FirstPatternSlot;
                HistoryData[historyPosition++] = info.SecondPatternSlot;
                HistoryDataUsed = historyPosition;
                // EncodeInt appends at HistoryDataUsed, so that value must be updated before the
                // call and the local position reloaded after it.
                EncodeInt(info.RandomSeed, 4);
                historyPosition = HistoryDataUsed;
            }
            // The acting player's index goes into the type byte itself, so position 2 writes
            // NewActingPlayer + 2. This byte is written even when there is no checkpoint.
            HistoryData[historyPosition] = (byte)((byte)HistoryType.NewActingPlayer + playerPosition); // New player position
            HistoryDataUsed = historyPosition + 1;

            IsDirty = true;
        }

        public void RecordDefeat(int scoreGreaterThanLowestScore)
        {
            uint historyPosition = HistoryDataUsed;
            LastResetPosition = historyPosition;
            // Negative scores become 0, then the score is divided by 5 and capped at 15. For
            // example, 42 gives 8, and 100 gives 20, which is capped to 15.
            byte defeatValue = (byte)System.Math.Min(System.Math.Max(0, scoreGreaterThanLowestScore) / PlayerDefeatedScoreScale, 0xF);
            HistoryData[historyPosition] = (byte)((byte)HistoryType.PlayerDefeated | defeatValue);
            HistoryDataUsed = historyPosition + 1;

            IsDirty = true;
        }

        public void RecordEmpty()
        {
            uint historyPosition = HistoryDataUsed;
            // With an empty log this writes None at index 0. Otherwise it appends only when the
            // last byte is not already None.
            if (historyPosition == 0 || HistoryData[historyPosition - 1] != (byte)HistoryType.None) // Avoid duplicate entries
            {
                HistoryData[historyPosition] = (byte)HistoryType.None;
                HistoryDataUsed = historyPosition + 1;

                IsDirty = true;
            }
        }

        /// <summary>
        /// Writes the InitialInfo byte, a 4-byte value and a trailing None placeholder. A following
        /// RecordEmpty therefore adds nothing, and the next RecordAction, RecordAddRows,
        /// RecordInitialInfo or RecordAddPuzzleSegment writes over the placeholder.
        /// </summary>
        public void RecordInitialInfo(int info1)
        {
            // Let any additional position info overwrite an existing entry.
            uint historyPosition = HistoryDataUsed;
            if (historyPosition > 0)
            {
                var previous = (HistoryType)HistoryData[historyPosition - 1];
                if ((byte)previous == (byte)HistoryType.None)
                {
                    // Steps back over a trailing None so the new entry replaces it.
                    --historyPosition;
                }
            }

            HistoryData[historyPosition] = (byte)HistoryType.InitialInfo;
            HistoryDataUsed = historyPosition + 1;
            ++historyPosition;
            EncodeInt(info1, 4);

            HistoryData[HistoryDataUsed] = (byte)HistoryType.None;
            HistoryDataUsed += 1;
        }

        /// <summary>
        /// Writes AddPuzzleSegment, a 3-byte segment number and a 4-byte puzzle id, followed by a
        /// None placeholder: 9 bytes in all.
        /// </summary>
        public void RecordAddPuzzleSegment(int segmentPosition, PuzzleSettings puzzleSettings)
        {
            // Let any additional position info overwrite an existing entry.
            uint historyPosition = HistoryDataUsed;
            if (historyPosition > 0)
            {
                var previous = (HistoryType)HistoryData[historyPosition - 1];
                if ((byte)previous == (byte)HistoryType.None)
                {
                    --historyPosition;
                }
            }

            HistoryData[historyPosition] = (byte)HistoryType.AddPuzzleSegment;
            HistoryDataUsed = historyPosition + 1;
            ++historyPosition;

            EncodeInt(segmentPosition, 3);
            // AllPuzzleIds starts at segment PuzzleFloor, so with a floor of 4, segment 6 reads
            // index 2. The segment number must be at least PuzzleFloor and within the list.
            EncodeInt(puzzleSettings.AllPuzzleIds[segmentPosition - puzzleSettings.PuzzleFloor], 4);

            HistoryData[HistoryDataUsed] = (byte)HistoryType.None;
            HistoryDataUsed += 1;

            IsDirty = true;
        }

        /// <summary>
        /// Rows are counted in the type byte's low four bits, so at most 15 per entry.
        /// </summary>
        public void RecordAddRows(uint rows)
        {
            uint historyPosition = HistoryDataUsed;
            int rowsLeftToAdd = (int)rows;
            if (historyPosition > 0)
            {
                var previous = (HistoryType)HistoryData[historyPosition - 1];
                if ((previous & HistoryType.Payload) == HistoryType.AddRows || previous == HistoryType.None)
                {
                    historyPosition--;
                    // A trailing AddRows entry is absorbed and rewritten. Its count, read from the
                    // low four bits, is added to the new rows.
                    rowsLeftToAdd += (byte)(HistoryData[historyPosition] & 0x0F);
                }
            }

            while (rowsLeftToAdd > 0)
            {
                // Emits chunks of up to 15. For example, a trailing AddRows + 12 followed by 20
                // new rows gives 32, written as AddRows + 15, AddRows + 15 and AddRows + 2.
                HistoryData[historyPosition] = (byte)(HistoryType.AddRows + System.Math.Min(rowsLeftToAdd, 0xF));
                HistoryDataUsed = historyPosition + 1;
                ++historyPosition;
                rowsLeftToAdd -= 0xF;

                IsDirty = true;
            }
        }

        /// <summary>
        /// Runs as a lazy iterator, so nothing is written until the caller enumerates it.
        /// HistoryDataUsed only grows once the enumeration reaches the end.
        /// </summary>
        public IEnumerable<HistoryAction> ApplyRemoteData(byte[] historyData, uint historyPositionStart, uint historyDataLength)
        {
            // A start beyond the buffer yields nothing and leaves HistoryDataUsed unchanged.
            if (historyPositionStart > (uint)HistoryData.Length)
            {
                yield break;
            }

            historyDataLength = System.Math.Min(historyDataLength, (uint)historyData.Length);
            // The length is cut to what the source holds and to the room left from the start
            // position, so every write below stays inside HistoryData.
            historyDataLength = System.Math.Min(historyDataLength, (uint)HistoryData.Length - historyPositionStart);

            for (var i = 0; i < historyDataLength;)
            {
                var historyType = (HistoryType)historyData[i];
                // Positions at or beyond HistoryDataUsed count as 0, so stale bytes left there by
                // ClearHistory cannot mask a new entry.
                HistoryType currentHistoryType = (HistoryType)(i + historyPositionStart >= HistoryDataUsed ? 0 : HistoryData[(int)(i + historyPositionStart)]);
                // The remote byte is stored before the comparison, so the buffer always ends up
                // holding the remote data, including skipped duplicates.
                HistoryData[(int)(i + historyPositionStart)] = (byte)historyType;
                if (historyType == currentHistoryType) // Ignore duplicates
                {
                    i++;
                    continue;
                }


                // True only for index 0 when the local log was empty. HistoryDataUsed does not
                // change until the loop ends.
                var firstHistoryDataInRemoteData = i == 0 && HistoryDataUsed == 0;
                var action = ActionType.None;

                var hasPlayerDefeat = false;
                var hasCheckpoint = false;
                var info1 = 0;
                var info2 = 0;

                var playingAction = false;

                HistoryType localHistoryType = historyType & HistoryType.Payload;
                switch (historyType)
                {
                    case HistoryType.ResetPuzzle:
                        {
                            action = ActionType.ResetPuzzle;
                            break;
                        }
                    default:
                        {
                            var position = (int)(historyType & HistoryType.Position);
                            switch (localHistoryType)
                            {
                                case HistoryType.AddRows:
                                    {
                                        // Yields only the rows not already applied. If the local
                                        // slot held AddRows + 3 and the remote one has AddRows +
                                        // 7, info1 is 4. An unused slot reads as 0, giving 7.
                                        info1 = position - (int)(currentHistoryType & HistoryType.Position);
                                        playingAction = true;
                                        break;
                                    }
                                case HistoryType.BonusCheckpoint:
                                    {
                                        // Pattern slots (two bytes) with the virtual flag above them, then the random seed.
                                        info1 = DecodeInt(ref i, historyData, historyPositionStart, historyDataLength, 2);
                                        // info1 becomes first slot plus second slot times 256 plus
                                        // the virtual flag times 65536. A virtual checkpoint with
                                        // slots 3 and 5 gives 3 + 1280 + 65536 = 66819. The seed
                                        // goes into info2.
                                        info1 = info1 + (position << (8 * 2));
                                        info2 = DecodeInt(ref i, historyData, historyPositionStart, historyDataLength, 4);
                                        hasCheckpoint = true;
                                        playingAction = true;
                                        break;
                                    }
                                case HistoryType.AddPuzzleSegment:
                                    {
                                        info1 = DecodeInt(ref i, historyData, historyPositionStart, historyDataLength, 3);
                                        info2 = DecodeInt(ref i, historyData, historyPositionStart, historyDataLength, 4);
                                        playingAction = true;
                                        break;
                                    }
                                case HistoryType.InitialInfo:
                                    {
                                        info1 = DecodeInt(ref i, historyData, historyPositionStart, historyDataLength, 4);
                                        // Outside the first byte of an empty log, initial info is
                                        // copied into the buffer but yields no action.
                                        if (!firstHistoryDataInRemoteData)
                                        {
                                            ++i;
                                            continue;
                                        }
                                        break;
                                    }
                                case HistoryType.Move:
                                    {
                                        // Reverses the column offset from RecordAction: position 2
                                        // shifts ActOnColumn1 left by two bits.
                                        action = (ActionType)((ulong)ActionType.ActOnColumn1 << position);
                                        break;
                                    }
                                case HistoryType.MoveAndFire:
                                    {
                                        action = (ActionType)((ulong)ActionType.ActOnColumn1 << position) | ActionType.Fire;
                                        playingAction = true;
                                        break;
                                    }
                                case HistoryType.MoveAndMiss:
                                    {
                                        action = (ActionType)((ulong)ActionType.ActOnColumn1 << position) | ActionType.Fire | ActionType.FireAndMiss;
                                        playingAction = true;
                                        break;
                                    }
                                case HistoryType.MoveAndWhiff:
                                    {
                                        action = (ActionType)((ulong)ActionType.ActOnColumn1 << position) | ActionType.Fire | ActionType.FireAndWhiff;
                                        playingAction = true;
                                        break;
                                    }
                                case HistoryType.PlayerDefeated:
                                    {
                                        hasPlayerDefeat = true;
                                        // Returns the bucketed score, for example 8 times 5 = 40.
                                        info1 = position * PlayerDefeatedScoreScale;
                                        break;
                                    }
                                default: break;
                            }
                            break;
                        }
                }

                inputSeen = true;

                if (hasPlayerDefeat || (action == ActionType.ResetPuzzle && ResetPuzzleResetsBoard) || hasCheckpoint)
                {
                    // Uses the index i has reached. For a checkpoint that is its last payload
                    // byte, because DecodeInt has already advanced i.
                    LastResetPosition = (uint)i + historyPositionStart;

                    if (firstHistoryDataInRemoteData && !hasCheckpoint)
                    {
                        // When the very first byte of an empty log is a reset or defeat, it is
                        // yielded as a None action with zero info. A checkpoint keeps its data.
                        localHistoryType = HistoryType.None;
                        action = ActionType.None;
                        info1 = 0;
                        info2 = 0;
                    }
                }

                // Only the first playing action is flagged as such.
                var firstPlayingAction = false;
                if (!playingActionSeen && playingAction)
                {
                    firstPlayingAction = true;
                    playingActionSeen = true;
                }

                // Yielded before i steps past the entry, so the next iteration starts at the
                // following type byte.
                yield return new HistoryAction(localHistoryType, action, firstHistoryDataInRemoteData, firstPlayingAction, info1, info2);

                ++i;
            }

            // Never shrinks, so applying an older slice cannot cut off data beyond it.
            HistoryDataUsed = System.Math.Max(HistoryDataUsed, historyPositionStart + historyDataLength);
            if (!inputSeen)
            {
                inputSeen = true;
                yield return new HistoryAction(HistoryType.None, ActionType.None, true, false, 0, 0);
            }
        }

        /// <summary>
        /// Reads up to numberOfBytes bytes after position, least significant first. Each byte is
        /// mirrored into HistoryData and position is left on the last byte read.
        /// </summary>
        private int DecodeInt(ref int position, byte[] historyData, uint historyPositionStart, uint historyDataLength, int numberOfBytes)
        {
            var decodedValue = 0;
            // Stops early at the end of the received data, so a truncated entry yields a partial
            // value built from the bytes present.
            for (var j = 0; j < numberOfBytes && position + 1 < historyDataLength; j++)
            {
                ++position;
                var historyTypeByte = historyData[position];

                HistoryData[(int)(position + historyPositionStart)] = historyTypeByte;
                // A fourth byte of 0x80 or more sets the sign bit, which lets negative 4-byte
                // values written by EncodeInt come back unchanged.
                decodedValue |= historyTypeByte << (8 * j);
            }

            return decodedValue;
        }

        /// <summary>
        /// Appends little-endian bytes at HistoryDataUsed. 0x01020304 in 4 bytes becomes 04 03 02
        /// 01, and with 3 bytes the top byte is dropped.
        /// </summary>
        private void EncodeInt(int valueToEncode, int numberOfBytes)
        {
            while (numberOfBytes > 0)
            {
                HistoryData[HistoryDataUsed] = (byte)(valueToEncode & 0xFF);
                HistoryDataUsed += 1;
                numberOfBytes--;
                valueToEncode = valueToEncode >> 8;
            }
        }
    }
}
