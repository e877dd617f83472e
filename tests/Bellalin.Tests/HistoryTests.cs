/*
 * Checks network history bookkeeping with no game running. HistoryAckManager keeps one ack per
 * added player: an update fills them, and clearing resets them. PlayerHistory records actions and
 * added rows into a byte buffer. A second PlayerHistory replays that buffer through
 * ApplyRemoteData, which yields only the entries past what it has already taken.
 */
using System.Linq;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.History;
using Xunit;

namespace Bellalin.Tests
{
    public class HistoryTests
    {
        /// <summary>
        /// The three ids differ only in their number. Carol is never added to the manager, so acks
        /// for her have no slot.
        /// </summary>
        static readonly PlayerId Alice = new PlayerId(PlayerType.Network, 1ul, 0);
        static readonly PlayerId Bob = new PlayerId(PlayerType.Network, 2ul, 0);
        static readonly PlayerId Carol = new PlayerId(PlayerType.Network, 3ul, 0);

        [Fact]
        public void AnAckIsTakenOnlyForThePlayerItNamesAndClearingKeepsThePlayers()
        {
            var manager = new HistoryAckManager();
            manager.AddPlayer(Alice);
            manager.AddPlayer(Bob);
            manager.NeedsStats = true;

            // Carol's ack, sent beside Alice's, leaves no trace: GetHistoryAck(Carol) stays null
            // below.
            manager.UpdateAcks(new[] { new HistoryAck(Alice) { HistoryEntry = 5, HistoryPosition = 12 }, new HistoryAck(Carol) { HistoryEntry = 9, HistoryPosition = 40 } });

            HistoryAck alice = manager.GetHistoryAck(Alice);
            HistoryAck bob = manager.GetHistoryAck(Bob);
            Assert.True(alice.HistorySeen);
            Assert.Equal(5, alice.HistoryEntry);
            Assert.Equal(12u, alice.HistoryPosition);
            Assert.False(bob.HistorySeen);
            Assert.Equal(0u, bob.HistoryPosition);
            Assert.Null(manager.GetHistoryAck(Carol));
            Assert.True(manager.IsDirty);
            // Taking acks cleared NeedsStats, which was set just before the update.
            Assert.False(manager.NeedsStats);

            // Clearing zeroes the values and the seen flag, but keeps each player's ack object;
            // the Same check below relies on this.
            manager.ClearAcks();
            Assert.False(manager.IsDirty);
            Assert.Same(alice, manager.GetHistoryAck(Alice));
            Assert.False(alice.HistorySeen);
            Assert.Equal(0u, alice.HistoryPosition);
        }

        [Fact]
        public void ResentHistoryIsReplayedOnlyForWhatIsNew()
        {
            var sender = new PlayerHistory();
            var receiver = new PlayerHistory();
            sender.RecordAction(ActionType.ActOnColumn2);
            // Three records give two replayed entries. The first replayed entry carries this
            // second action, with the Fire flag, and is marked as the first playing action.
            sender.RecordAction(ActionType.ActOnColumn3 | ActionType.Fire);
            sender.RecordAddRows(4);

            var first = receiver.ApplyRemoteData(sender.HistoryData, 0, sender.HistoryDataUsed).ToList();
            Assert.Equal(new[] { HistoryType.MoveAndFire, HistoryType.AddRows }, first.Select(a => a.HistoryType));
            Assert.Equal(ActionType.ActOnColumn3 | ActionType.Fire, first[0].Action);
            Assert.True(first[0].FirstPlayingAction);
            Assert.Equal(4, first[1].AdditionalInfo1);

            // Resending the same bytes replays nothing; rows merged into the last entry replay
            // only the rows added since.
            Assert.Empty(receiver.ApplyRemoteData(sender.HistoryData, 0, sender.HistoryDataUsed));
            // The replay returns a single AddRows entry holding 5, the rows added since the last
            // send, not the total in the merged entry.
            sender.RecordAddRows(5);
            var second = receiver.ApplyRemoteData(sender.HistoryData, 0, sender.HistoryDataUsed).ToList();
            Assert.Single(second);
            Assert.Equal(HistoryType.AddRows, second[0].HistoryType);
            Assert.Equal(5, second[0].AdditionalInfo1);
            Assert.False(second[0].FirstPlayingAction);
            // After the replay, the receiver has consumed as much of the buffer as the sender has
            // written.
            Assert.Equal(sender.HistoryDataUsed, receiver.HistoryDataUsed);
        }
    }
}
