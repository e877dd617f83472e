/*
 * Event data that pairs one match action with the numeric round id it belongs to; both values are
 * fixed once constructed.
 */
namespace Bellalin.Common.Models.Sessions
{
    using System;

    using Bellalin.Common.Models.Matches;

    public sealed class MatchActionEventArgs : EventArgs
    {
        public readonly MatchAction MatchAction;

        public readonly int RoundId;

        public MatchActionEventArgs(MatchAction matchAction, int roundId)
        {
            this.MatchAction = matchAction;
            this.RoundId = roundId;
        }
    }
}
