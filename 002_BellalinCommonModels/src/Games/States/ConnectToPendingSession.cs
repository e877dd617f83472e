/*
 * A menu with no options that waits for a controller. Select from any real controller connects the
 * pending session with that controller. This state is then replaced by a waiting state created for
 * the same controller. Other input goes to the base menu, where back declines.
 */
namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// An invitation is waiting but no controller belongs to the invited profile: the first
    /// controller that confirms joins the session with it; back declines.
    /// </summary>
    public sealed class ConnectToPendingSession : MenuGameStateBase
    {
        private readonly IVersus versus;

        public ConnectToPendingSession(IVersus versus, IController hostController, ISoundPlayer soundPlayer, PlatformServicesType platformServicesType)
            : base(GameStateType.ConnectToPendingSession, hostController, soundPlayer, platformServicesType, StringId.PickUpAControllerToPlay)
        {
            this.versus = versus;
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            if (this.IsComplete)
            {
                return false;
            }

            // The null controller is excluded, so the session is only joined from a real
            // controller.
            if (inputType.Matches(ActionType.SelectOption) && !controller.Equals(NullController.Instance))
            {
                this.versus.SessionManager.ConnectToPendingSession(controller);
                // The waiting state replaces this one, so it does not stay underneath.
                this.NavigateTo(this.versus.CreateGameState(GameStateType.WaitingOnSession, controller), GameStateChangeType.Replace);
                return true;
            }

            return base.OnInput(controller, inputType);
        }

        protected override ICommand[] GetOptions()
        {
            // No options are listed; select is the only way in.
            return new ICommand[0];
        }

        protected override ICommand GetBack()
        {
            return new SimpleCommand(StringId.GoBack, this.NavigateBack, () => CommandState.Enabled);
        }
    }
}
