namespace Bellalin.Common.Models.Input
{
    using System;

    /// <summary>
    /// A controller on this machine. Each Update it reads its raw axes and buttons (from the
    /// engine, through the abstract readers) and raises one InputDetected per input newly pressed
    /// (or, for held buttons, let go), carrying the gameplay and menu actions it stands for.
    /// </summary>
    public abstract class LocalController : IController
    {
        /// <summary>How far an axis must be pushed to count as pressed.</summary>
        private const float AxisThreshold = 0.5f;

        private static readonly InputType[] Buttons =
        {
            InputType.Fire, InputType.StartGame, InputType.BackGame, InputType.Cancel, InputType.Change, InputType.Settings, InputType.CheatCode
        };

        private readonly bool[] buttonsDown = new bool[Buttons.Length];
        private int horizontal;
        private int vertical;
        private bool triggerDown;
        private bool bumperDown;

        protected LocalController(ControllerId id)
        {
            this.Id = id;
            this.Rumbler = NullRumbler.Instance;
        }

        public event EventHandler<InputEventArgs> InputDetected;

        public ControllerId Id { get; private set; }

        public abstract PlatformType PlatformInputType { get; }

        public bool IsConnected { get; private set; }

        public IController LinkedController { get; set; }

        public IRumbler Rumbler { get; set; }

        public IControllerConnection ControllerConnection { get; set; }

        public bool IsHost { get; set; }

        public bool IsJoining { get; set; }

        public float TimeSinceLastInput { get; private set; }

        public void TestForControllerConnected()
        {
            this.IsConnected = this.GetControllerConnected();
        }

        public virtual void Update(float elapsedTime)
        {
            this.TimeSinceLastInput += elapsedTime;
            this.TestForControllerConnected();
            if (!this.IsConnected)
            {
                return;
            }

            int newHorizontal = Direction(this.GetAxisRaw(InputType.MoveLeftRight));
            if (newHorizontal != this.horizontal && newHorizontal != 0)
            {
                this.Raise(newHorizontal < 0 ? ActionType.MoveShipLeft | ActionType.MenuLeft : ActionType.MoveShipRight | ActionType.MenuRight);
            }

            this.horizontal = newHorizontal;

            // Up is positive.
            int newVertical = Direction(this.GetAxisRaw(InputType.MoveUpDown));
            if (newVertical != this.vertical && newVertical != 0)
            {
                this.Raise(newVertical > 0 ? ActionType.MenuUp : ActionType.MenuDown);
            }

            this.vertical = newVertical;

            bool trigger = Math.Abs(this.GetAxisRaw(InputType.Trigger)) > AxisThreshold;
            if (trigger && !this.triggerDown)
            {
                this.Raise(ActionType.SnapRight | ActionType.PageDown);
            }

            this.triggerDown = trigger;

            bool bumper = Math.Abs(this.GetAxisRaw(InputType.Bumper)) > AxisThreshold;
            if (bumper && !this.bumperDown)
            {
                this.Raise(ActionType.SnapLeft | ActionType.PageUp);
            }

            this.bumperDown = bumper;

            for (int i = 0; i < Buttons.Length; i++)
            {
                bool down = this.GetButtonDown(Buttons[i]);
                if (down != this.buttonsDown[i])
                {
                    ActionType actions = down ? PressActionsFor(Buttons[i]) : ReleaseActionsFor(Buttons[i]);
                    if (actions != ActionType.None)
                    {
                        this.Raise(actions);
                    }
                }

                this.buttonsDown[i] = down;
            }
        }

        protected abstract bool GetControllerConnected();

        protected abstract float GetAxisRaw(InputType inputType);

        protected abstract bool GetButtonDown(InputType inputType);

        /// <summary>
        /// The actions a button sends when pressed: fire or select; start readies; the settings
        /// button pauses; back leaves a menu or starts dropping out of a match; change changes
        /// or resets the puzzle; the cheat code jumps to the title.
        /// </summary>
        private static ActionType PressActionsFor(InputType button)
        {
            switch (button)
            {
                case InputType.Fire:
                    return ActionType.Fire | ActionType.SelectOption;
                case InputType.StartGame:
                    return ActionType.SetReady;
                case InputType.Settings:
                    return ActionType.Pause;
                case InputType.BackGame:
                    return ActionType.CloseMenu | ActionType.StartDropout;
                case InputType.Cancel:
                    return ActionType.CloseMenu;
                case InputType.Change:
                    return ActionType.Change | ActionType.ResetPuzzle;
                case InputType.CheatCode:
                    return ActionType.JumpToTitle;
                default:
                    return ActionType.None;
            }
        }

        /// <summary>
        /// The actions a button sends when let go: the end of a held pause or drop-out.
        /// </summary>
        private static ActionType ReleaseActionsFor(InputType button)
        {
            switch (button)
            {
                case InputType.Settings:
                    return ActionType.StopLongPause;
                case InputType.BackGame:
                    return ActionType.StopDropout;
                default:
                    return ActionType.None;
            }
        }

        private static int Direction(float value)
        {
            return value < -AxisThreshold ? -1 : value > AxisThreshold ? 1 : 0;
        }

        private void Raise(ActionType actions)
        {
            this.TimeSinceLastInput = 0f;
            var handler = this.InputDetected;
            if (handler != null)
            {
                handler(this, new InputEventArgs(this, actions, 0, InputConstraint.None));
            }
        }
    }
}
