/*
 * Tracks the last history entry and position recorded for each player, plus a set of tick, ack and
 * row counters for one manager. HistoryAckManager keeps one HistoryAck per added player.
 * UpdateAcks merges a received set of acks into them, matching by PlayerId, and raises IsDirty
 * when any of them match. ClearAcks zeroes the values but keeps the player list.
 */
using System.Collections.Generic;

namespace Bellalin.Common.Models.Players.History
{
    public class HistoryAck
    {
        public PlayerId PlayerId { get; private set; }
        public byte HistoryEntry { get; set; }
        public uint HistoryPosition { get; set; }
        public bool  HistorySeen { get; set; }

        public HistoryAck(PlayerId playerId)
        {
            PlayerId = playerId;
            HistoryEntry = 0;
            HistoryPosition = 0;
            HistorySeen = false;
        }

        /// <summary>
        /// Any ack with the same PlayerId counts as a change, even when its values equal the
        /// current ones, and a match also marks the entry as seen.
        /// </summary>
        public bool UpdateTo(HistoryAck other)
        {
            bool dataChanged = false;

            // See if this is the same player
            if (other.PlayerId == PlayerId)
            {
                HistoryEntry = other.HistoryEntry;
                HistoryPosition = other.HistoryPosition;
                HistorySeen = true;
                dataChanged = true;
            }

            return dataChanged;
        }
    }

    public class HistoryAckManager : IHistoryAckManager
    {
        public IEnumerable<HistoryAck> Acks { get { return acks; } }
        
        public HistoryAckManager()
        {
            acks = new List<HistoryAck>(4);
        }

        private List<HistoryAck> acks;

        public bool IsAckAckNeeded { get; set; }

        public bool IsDirty { get; set; }

        public bool NeedsStats { get; set; }

        public uint AckAck { get; set; }

        public uint AckTick { get; set; }

        public uint HistoryTick { get; set; }

        public bool IsStateAckAckNeeded { get; set; }

        public int UnsolicitedAckAcks { get; set; }

        public uint StateAckAck { get; set; }

        public uint StateAckTick { get; set; }

        public uint StateHistoryTick { get; set; }

        public uint RowsToAdd { get; set; }

        public uint RowsTick { get; set; }

        public PlayerId RowsFromPlayer { get; set; }

        public HistoryAck GetHistoryAck(PlayerId playerId)
        {
            for (int i = 0; i < acks.Count; ++i)
            {
                if (acks[i].PlayerId == playerId)
                {
                    return acks[i];
                }
            }

            return null;
        }

        /// <summary>
        /// No duplicate check is made. With two acks for one id, GetHistoryAck returns the first
        /// and RemovePlayer removes only the first.
        /// </summary>
        public void AddPlayer(PlayerId playerId)
        {
            acks.Add(new HistoryAck(playerId));
        }

        public void RemovePlayer(PlayerId playerId)
        {
            for (int i = 0; i < acks.Count; ++i)
            {
                if (acks[i].PlayerId == playerId)
                {
                    acks.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Only the history and row counters are reset; the StateAck fields, IsStateAckAckNeeded,
        /// UnsolicitedAckAcks and RowsFromPlayer keep their values.
        /// </summary>
        public void ClearAcks()
        {
            IsAckAckNeeded = false;
            IsDirty = false;
            NeedsStats = false;
            AckAck = 0;
            AckTick = 0;
            HistoryTick = 0;
            RowsToAdd = 0;
            RowsTick = 0;
            
            foreach (HistoryAck historyAck in acks)
            {
                historyAck.HistoryEntry = 0;
                historyAck.HistoryPosition = 0;
                historyAck.HistorySeen = false;
            }
        }

        /// <summary>
        /// Every local ack is compared with every received ack, so 4 players and 4 received acks
        /// make 16 UpdateTo calls. IsDirty is raised here but never cleared here.
        /// </summary>
        public void UpdateAcks(IEnumerable<HistoryAck> acks)
        {
            foreach (HistoryAck myAck in this.acks)
            {
                foreach (HistoryAck theirAck in acks)
                {
                    bool changed = myAck.UpdateTo(theirAck);
                    IsDirty = changed || IsDirty;
                }
            }
            
            // NeedsStats survives only if nothing is dirty, so a merge that matched any player
            // drops the request.
            NeedsStats = NeedsStats && !IsDirty;
        }
    }
}
