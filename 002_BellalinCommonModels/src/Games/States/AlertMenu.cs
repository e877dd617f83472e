namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// A message shown in the alert slot above everything else. Any confirm, back or touch closes
    /// it, going back to BackTargetState when one is set.
    /// </summary>
    public class AlertMenu : MenuGameStateBase
    {
        public AlertMenu(IController hostController, ISoundPlayer soundPlayer, IVersus versus, IPlatformOverlay platformOverlay, PlatformServicesType platformServicesType, StringId title, ContentString message)
            : base(GameStateType.Alert, hostController, soundPlayer, platformServicesType, title)
        {
            this.Versus = versus;
            this.PlatformOverlay = platformOverlay;
            this.Message = message;
            this.Prompt = StringId.PressToContinue;
            this.Prompt2 = StringId.NullString;
        }

        public IVersus Versus { get; private set; }

        public IPlatformOverlay PlatformOverlay { get; private set; }

        public ContentString Message { get; private set; }

        public StringId Prompt { get; set; }

        /// <summary>A second prompt line; NullString for none.</summary>
        public StringId Prompt2 { get; set; }

        public override bool IsAlert
        {
            get { return true; }
        }

        /// <summary>
        /// Whether the platform shows the alert in a dialog of its own, so the view draws none. The
        /// platform overlay offers no such dialog, so the game always draws it.
        /// </summary>
        public bool CanShowDialog(string title, string message, string prompt, string prompt2)
        {
            return false;
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            if (this.IsComplete)
            {
                return false;
            }

            if (inputType.Matches(ActionType.SelectOption | ActionType.CloseMenu | ActionType.RotateCamera))
            {
                this.SoundPlayer.Play(SoundEffect.SelectOption);
                this.Dismiss();
                return true;
            }

            return false;
        }

        /// <summary>Closes the alert.</summary>
        protected virtual void Dismiss()
        {
            this.NavigateBack();
        }

        protected override ICommand[] GetOptions()
        {
            return new ICommand[0];
        }
    }
}
