using System;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Sessions
{
    /// <summary>
    /// <see cref="ISession.RoundChanged"/> is called when the round
    /// (<see cref="ISession.RoundId"/>) has been updated.  Besides the
    /// standard sender and event data, this event data contains the
    /// current player <see cref="Winner"/> of the previous round.
    /// </summary>
    /// <seealso cref="RoundChangedDelegate"/>
    public sealed class RoundChangeEventArgs : EventArgs
    {
        public readonly RoundChangeType RoundChangeType;
        public readonly IPlayer Winner;
        public readonly int RoundId;
        public readonly byte Taunt;

        /// <summary>
        /// taunt comes before roundId here, unlike the field order. Positional arguments must
        /// follow this parameter order.
        /// </summary>
        public RoundChangeEventArgs(RoundChangeType roundChangeType, IPlayer winner, byte taunt, int roundId)
        {
            this.RoundChangeType = roundChangeType;
            this.Winner = winner;
            this.Taunt = taunt;
            this.RoundId = roundId;
        }
    }
}
