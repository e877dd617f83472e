/*
 * Event data for one player action. The tick, the action type and the testing flag are fixed at
 * creation, while handlers record in ActionsHandled, which starts as None, what they dealt with.
 */
using System;
using Bellalin.Common.Models.Input;

namespace Bellalin.Common.Models.Players
{
    public sealed class ActionEventArgs : EventArgs
    {
        public readonly ActionType ActionType;
        public readonly bool TestingOnly;
        public readonly uint Tick;

        public ActionEventArgs(uint tick, ActionType actionType, bool testingOnly)
        {
            Tick = tick;
            ActionsHandled = ActionType.None;
            ActionType = actionType;
            TestingOnly = testingOnly;
        }

        public ActionType ActionsHandled { get; set; }
    }
}
