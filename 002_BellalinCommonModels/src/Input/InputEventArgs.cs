namespace Bellalin.Common.Models.Input
{
    using System;

    /// <summary>
    /// An action detected on a controller. Listeners set IsHandled once one of them has used it.
    /// </summary>
    public class InputEventArgs : EventArgs
    {
        public InputEventArgs(IController controller, ActionType inputType, uint tick, InputConstraint inputConstraint)
        {
            this.Controller = controller;
            this.InputType = inputType;
            this.Tick = tick;
            this.InputConstraint = inputConstraint;
        }

        public IController Controller { get; private set; }

        public ActionType InputType { get; private set; }

        /// <summary>
        /// The simulation tick the action is meant for; 0 for local input, which applies now.
        /// </summary>
        public uint Tick { get; private set; }

        public InputConstraint InputConstraint { get; private set; }

        public bool IsHandled { get; set; }
    }
}
