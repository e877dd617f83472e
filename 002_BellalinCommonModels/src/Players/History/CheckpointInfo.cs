/*
 * Plain value bundle that PlayerHistory.RecordCheckpoint writes into the history bytes: checkpoint
 * kind, virtual flag, two pattern slots and seed.
 */
using Bellalin.Common.Models.Simulations;

namespace Bellalin.Common.Models.Players.History
{
    public struct CheckpointInfo
    {
        public CheckpointType CheckpointType { get; set; }

        public bool IsPatternVirtual { get; set; }

        public byte FirstPatternSlot { get; set; }

        public byte SecondPatternSlot { get; set; }

        public int RandomSeed { get; set; }
    }
}
