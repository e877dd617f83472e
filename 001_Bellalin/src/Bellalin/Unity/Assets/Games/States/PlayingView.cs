/*
 * Gameplay view for the playing state. It binds the Menu button to the model's pause command and a
 * Reset button whose command queues input. Both are bound at startup and rebound whenever the
 * model raises ForceResetOfTouchButtons.
 */
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Input;
using System;

namespace Bellalin.Unity.Assets.Games.States
{
    public class PlayingView : GameplayView<Playing>
    {
        public PlayingView()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            this.ShowTouchButtons();
        }

        public override void Update()
        {
            base.Update();
            if (base.DataContext.ForceResetOfTouchButtons)
            {
                // The flag is cleared before rebinding, so one request causes exactly one rebind.
                base.DataContext.ForceResetOfTouchButtons = false;
                this.ShowTouchButtons();
            }
        }

        private void Restart(Bellalin.Common.Models.Input.IController controller)
        {
            // Ignores the controller argument and queues DebugMode3 on the touch controller.
            Bellalin.Unity.Assets.Input.TouchController.Instance.AddInput(Bellalin.Unity.Assets.Input.TouchController.Instance, Bellalin.Common.Models.Input.ActionType.DebugMode3);
        }

        private void ShowTouchButtons()
        {
            // Captured once per binding: Reset is Disabled unless touch and story mode both held
            // when it was bound. CanResetPuzzle is read each time the state is queried, giving
            // Deactivated when it is false.
            bool isTouch = (base.DataContext.IsTouch ? base.DataContext.IsStoryMode : false);
            MenuItemView.BindActionToMenu("Menu", base.DataContext.PauseCommand);
            ControllerCommand controllerCommand = new ControllerCommand(StringId.InGameMenu8, new Action<IController>(this.Restart), (IController controller) => {
                if (!isTouch)
                {
                    return CommandState.Disabled;
                }
                return (!base.DataContext.CanResetPuzzle ? CommandState.Deactivated : CommandState.Enabled);
            });
            MenuItemView.BindActionToMenu("Reset", controllerCommand);
        }
    }
}
