/*
 * Immutable record of one history entry: its kind, the input action, two flags for whether the
 * player started it and whether it was the first playing action, and two plain integers.
 */
using System;
using Bellalin.Common.Models.Input;

namespace Bellalin.Common.Models.Players.History
{
    public struct HistoryAction
    {
        public readonly HistoryType HistoryType;
        public readonly ActionType Action;
        public readonly bool PlayerStarted;
        public readonly bool FirstPlayingAction;

        /// <summary>
        /// Both values are stored as given; nothing in the struct checks or interprets them.
        /// </summary>
        public readonly int AdditionalInfo1;
        public readonly int AdditionalInfo2;

        public HistoryAction(HistoryType historyType, ActionType action, bool playerStarted, bool firstPlayingAction, int additionalInfo1, int additionalInfo2)
        {
            HistoryType = historyType;
            Action = action;
            PlayerStarted = playerStarted;
            FirstPlayingAction = firstPlayingAction;

            AdditionalInfo1 = additionalInfo1;
            AdditionalInfo2 = additionalInfo2;
        }
    }
}
