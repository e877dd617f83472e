namespace Bellalin.Common.Models.Commands
{
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// A menu option as a menu shows it: the command it runs, with the opacity and sideways
    /// offset its view is drawn at.
    /// </summary>
    public class AnimatedCommand : ICommand
    {
        public AnimatedCommand(ICommand innerCommand)
        {
            this.InnerCommand = innerCommand;
            this.Opacity = 1f;
        }

        public ICommand InnerCommand { get; private set; }

        /// <summary>From 0 (hidden) to 1 (fully shown).</summary>
        public float Opacity { get; set; }

        public float XOffset { get; set; }

        /// <summary>The option is shown in the large style of the title menu.</summary>
        public bool IsTitleCommand { get; set; }

        public StringId Id
        {
            get { return this.InnerCommand.Id; }
        }

        public object[] GetStringArg
        {
            get { return this.InnerCommand.GetStringArg; }
        }

        public CommandState GetCommandState()
        {
            return this.InnerCommand.GetCommandState();
        }

        public void Execute()
        {
            this.InnerCommand.Execute();
        }

        /// <summary>
        /// Tells a controller command which controller chose it.
        /// </summary>
        public void SetController(IController controller)
        {
            var controllerCommand = this.InnerCommand as ControllerCommand;
            if (controllerCommand != null)
            {
                controllerCommand.Controller = controller;
            }
        }
    }
}
