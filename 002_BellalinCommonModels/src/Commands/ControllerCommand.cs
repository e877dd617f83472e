/*
 * Holds an action and a state function that both take an IController, and calls each with
 * whichever controller is stored at the time. AnimatedCommand.SetController stores the choosing
 * controller on the wrapped command, so it must be called before Execute for the action to see
 * that controller.
 */
namespace Bellalin.Common.Models.Commands
{
    using System;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// A menu option whose action and state depend on the controller that chose it; the menu
    /// sets Controller before executing it.
    /// </summary>
    public class ControllerCommand : ICommand
    {
        private readonly Action<IController> execute;
        private readonly Func<IController, CommandState> getCommandState;

        public ControllerCommand(StringId id, Action<IController> execute, Func<IController, CommandState> getCommandState)
        {
            this.Id = id;
            this.execute = execute;
            this.getCommandState = getCommandState;
            // Starts with NullController.Instance so that GetCommandState and Execute have a
            // controller to pass even before one has been set.
            this.Controller = NullController.Instance;
        }

        public StringId Id { get; private set; }

        public object[] GetStringArg
        {
            get { return null; }
        }

        public IController Controller { get; set; }

        public void SetController(IController controller)
        {
            this.Controller = controller;
        }

        public CommandState GetCommandState()
        {
            return this.getCommandState(this.Controller);
        }

        public void Execute()
        {
            this.execute(this.Controller);
        }
    }
}
