namespace Bellalin.Common.Models.Commands
{
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// Two menu options shown side by side in one row. The row is named after the first and
    /// hidden only when both are.
    /// </summary>
    public class CompoundCommand : ICommand
    {
        public CompoundCommand(ICommand command1, ICommand command2)
        {
            this.Command1 = command1;
            this.Command2 = command2;
        }

        public ICommand Command1 { get; private set; }

        public ICommand Command2 { get; private set; }

        public StringId Id
        {
            get { return this.Command1.Id; }
        }

        public object[] GetStringArg
        {
            get { return this.Command1.GetStringArg; }
        }

        public CommandState GetCommandState()
        {
            var state = this.Command1.GetCommandState();
            return state == CommandState.Hidden ? this.Command2.GetCommandState() : state;
        }

        /// <summary>Each half is chosen on its own; choosing the row runs the first.</summary>
        public void Execute()
        {
            this.Command1.Execute();
        }
    }
}
