/*
 * A yes or no popup built from a question and a callback. The confirm option calls the callback
 * with Versus and follows the request it returns. A request for no state that is not a pop only
 * closes the popup. Cancel and back both return to the state below.
 */
namespace Bellalin.Common.Models.Games.States
{
    using System;
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// Asks a yes or no question. Confirm runs the callback and goes where it says; cancel or back
    /// returns to the state below.
    /// </summary>
    public sealed class ConfirmationMenu : VersusMenuGameStateBase
    {
        /// <summary>
        /// Called on each confirm; its returned request decides where the game goes next.
        /// </summary>
        private readonly Func<IVersus, GameStateChangeRequest> onConfirm;

        public ConfirmationMenu(IController hostController, ISoundPlayer soundPlayer, IVersus versus, ISettings settings, StringId question, Func<IVersus, GameStateChangeRequest> onConfirm, bool isOverlay = false)
            : base(GameStateType.PopupMenu, hostController, settings, soundPlayer, versus, question)
        {
            this.onConfirm = onConfirm;
            // The question is not an overlay unless the caller asks for one.
            this.SetIsOverlay(isOverlay);
        }

        public override bool UsesStrip
        {
            get { return true; }
        }

        protected override ICommand[] GetOptions()
        {
            return new ICommand[]
            {
                new SimpleCommand(StringId.ButtonInteraction_Exit, this.Confirm, () => CommandState.Enabled),
                new SimpleCommand(StringId.Cancel, this.NavigateBack, () => CommandState.Enabled),
            };
        }

        protected override ICommand GetBack()
        {
            return new SimpleCommand(StringId.GoBack, this.NavigateBack, () => CommandState.Enabled);
        }

        private void Confirm()
        {
            GameStateChangeRequest request = this.onConfirm(this.Versus);
            // A request with GameStateType None and a Pop change type is still followed through
            // NavigateUsing.
            if (request.GameStateType == GameStateType.None && request.ChangeType != GameStateChangeType.Pop)
            {
                // Nothing to show next (the program is quitting): just leave the question.
                this.NavigateBack();
            }
            else
            {
                this.NavigateUsing(request, this.Versus);
            }
        }
    }
}
