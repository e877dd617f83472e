/*
 * Wraps an action and a state function as an ICommand whose text comes from an IStringDescription:
 * its StringId gives Id and its Arguments give GetStringArg. The two shorter constructors chain
 * down to the one taking a description.
 */
namespace Bellalin.Common.Models.Commands
{
    using System;
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// A menu option that runs an action.
    /// </summary>
    public class SimpleCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<CommandState> getCommandState;

        /// <summary>
        /// With no state function given, the option always reports Enabled.
        /// </summary>
        public SimpleCommand(StringId id, Action execute)
            : this(id, execute, () => CommandState.Enabled)
        {
        }

        /// <summary>
        /// Wraps the id in a StringDescription built with null as its second argument.
        /// </summary>
        public SimpleCommand(StringId id, Action execute, Func<CommandState> getCommandState)
            : this(new StringDescription(id, null), execute, getCommandState)
        {
        }

        public SimpleCommand(IStringDescription description, Action execute, Func<CommandState> getCommandState)
        {
            this.Description = description;
            this.execute = execute;
            this.getCommandState = getCommandState;
        }

        public IStringDescription Description { get; private set; }

        public StringId Id
        {
            get { return this.Description.StringId; }
        }

        public object[] GetStringArg
        {
            get { return this.Description.Arguments; }
        }

        public CommandState GetCommandState()
        {
            return this.getCommandState();
        }

        public void Execute()
        {
            this.execute();
        }
    }
}
