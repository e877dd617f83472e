/*
 * Turns a list of commands from a subclass into a menu the player can move through. Enter calls
 * RefreshOptions, which asks GetOptions and GetBack for the current commands, drops the hidden
 * ones, wraps the rest in AnimatedCommand and puts the selection on a selectable option. OnInput
 * then maps menu actions onto MoveSelection, StepSelectedArgument and Execute over that array.
 * SelectedOptionsIndex is shared by all of them and stays -1 when no option can be selected, and
 * then select does nothing. Back pops to BackTargetState when it is set, otherwise to the
 * subclass's DefaultBackTarget.
 */
namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// A state that shows a list of commands: up and down move the selection over the visible
    /// options, left and right step the value of an option that has values, select runs the
    /// selected one, back runs the back command.
    /// </summary>
    public abstract class MenuGameStateBase : GameStateBase
    {
        /// <summary>
        /// Backs IsOverlay; it stays false unless a subclass calls SetIsOverlay.
        /// </summary>
        private bool isOverlay;

        protected MenuGameStateBase(GameStateType gameStateType, IController hostController, ISoundPlayer soundPlayer, PlatformServicesType platformSystemType, StringId title)
            : base(gameStateType)
        {
            this.HostController = hostController;
            this.SoundPlayer = soundPlayer;
            this.PlatformSystemType = platformSystemType;
            this.Title = title;
            // -1 means nothing is selected. RefreshOptions on Enter moves it to the first
            // selectable option, or leaves it at -1 when there is none.
            this.SelectedOptionsIndex = -1;
            this.BackTargetState = GameStateType.None;
        }

        /// <summary>Set by the gameplay screens: global buttons in portrait stack vertically.</summary>
        public static bool PortraitGlobalButtonsShouldBeVertical { get; set; }

        public IController HostController { get; private set; }

        public ISoundPlayer SoundPlayer { get; private set; }

        public StringId Title { get; private set; }

        /// <summary>Raised when the title or its extra info changes; the title label clears it.</summary>
        public bool TitleChanged { get; set; }

        public object[] AdditionalTitleInfo { get; private set; }

        public StringId AdditionalTitleInfoFormat { get; private set; }

        public AnimatedCommand[] Options { get; private set; }

        public ICommand Back { get; private set; }

        public int SelectedOptionsIndex { get; set; }

        /// <summary>When set, a touch back press does not run the back command.</summary>
        public bool SuppressBackOnTouch { get; set; }

        /// <summary>The state type that back returns to; None uses DefaultBackTarget.</summary>
        public GameStateType BackTargetState { get; set; }

        public PlatformServicesType PlatformSystemType { get; private set; }

        /// <summary>
        /// Without a host controller this is PlatformType.None, so IsTouch is false.
        /// </summary>
        public virtual PlatformType PlatformInputType
        {
            get { return this.HostController != null ? this.HostController.PlatformInputType : PlatformType.None; }
        }

        public bool IsTitleMenu
        {
            get { return this.GameStateType == GameStateType.Title; }
        }

        public virtual bool IsHorizontal
        {
            get { return false; }
        }

        public override bool IsGui
        {
            get { return true; }
        }

        public override bool IsTouch
        {
            get { return this.PlatformInputType == PlatformType.Touch; }
        }

        public override bool IsOverlay
        {
            get { return this.isOverlay; }
        }

        /// <summary>
        /// When BackTargetState is also None, this None makes NavigateBack pop only this state.
        /// </summary>
        protected virtual GameStateType DefaultBackTarget
        {
            get { return GameStateType.None; }
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);
            // Options are rebuilt on every entry, so a menu the player returns to reflects the
            // command states as they are then. OnInput's null check only guards input that arrives
            // before the first entry.
            this.RefreshOptions();
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            // Returning false leaves the input unhandled, so a state that is leaving does not
            // consume it.
            if (this.IsComplete || this.Options == null)
            {
                return false;
            }

            if (inputType.Matches(ActionType.MenuUp))
            {
                this.MoveSelection(-1);
                return true;
            }

            if (inputType.Matches(ActionType.MenuDown))
            {
                this.MoveSelection(1);
                return true;
            }

            // Left and right count as handled only when the selected option could take the step;
            // otherwise they are reported as unhandled.
            if (inputType.Matches(ActionType.MenuLeft) || inputType.Matches(ActionType.MenuRight))
            {
                return this.StepSelectedArgument(inputType.Matches(ActionType.MenuRight) ? 1 : -1);
            }

            if (inputType.Matches(ActionType.SelectOption))
            {
                // The bounds check covers the -1 that is left when no option is selectable.
                if (this.SelectedOptionsIndex >= 0 && this.SelectedOptionsIndex < this.Options.Length)
                {
                    return this.Execute(this.Options[this.SelectedOptionsIndex].InnerCommand, controller);
                }

                return false;
            }

            if (inputType.Matches(ActionType.CloseMenu))
            {
                // The touch test reads the controller that sent the input, not the host
                // controller.
                if (this.Back == null || (this.SuppressBackOnTouch && controller.PlatformInputType == PlatformType.Touch))
                {
                    return false;
                }

                return this.Execute(this.Back, controller);
            }

            return false;
        }

        /// <summary>Sets the title's extra format arguments and marks the title changed.</summary>
        protected void SetAdditionalTitleInfo(StringId format, params object[] info)
        {
            this.AdditionalTitleInfoFormat = format;
            this.AdditionalTitleInfo = info;
            this.TitleChanged = true;
        }

        protected abstract ICommand[] GetOptions();

        protected virtual ICommand GetBack()
        {
            return null;
        }

        protected void SetIsOverlay(bool value)
        {
            this.isOverlay = value;
        }

        /// <summary>Goes back to BackTargetState, else DefaultBackTarget, else the state below.</summary>
        protected override void NavigateBack()
        {
            GameStateType target = this.BackTargetState != GameStateType.None ? this.BackTargetState : this.DefaultBackTarget;
            this.PopTo(target);
        }

        /// <summary>Rebuilds the options, less the hidden ones, and keeps the selection on an option.</summary>
        protected void RefreshOptions()
        {
            // A null from GetOptions is treated as an empty list. Hidden commands are dropped
            // here, so indexes into Options count only the commands that were visible at refresh
            // time.
            ICommand[] commands = System.Array.FindAll(this.GetOptions() ?? new ICommand[0], c => c.GetCommandState() != CommandState.Hidden);
            this.Options = new AnimatedCommand[commands.Length];
            for (int i = 0; i < commands.Length; i++)
            {
                this.Options[i] = new AnimatedCommand(commands[i]);
            }

            this.Back = this.GetBack();

            // An existing selection survives a refresh only while it is in range and still
            // selectable. Otherwise it is cleared, and MoveSelection(1) picks the first selectable
            // option.
            if (this.SelectedOptionsIndex < 0 || this.SelectedOptionsIndex >= this.Options.Length || !this.IsSelectable(this.SelectedOptionsIndex))
            {
                this.SelectedOptionsIndex = -1;
                this.MoveSelection(1);
            }
        }

        private bool IsSelectable(int index)
        {
            // Reads the state at the time of the call, so MoveSelection also skips an option that
            // became hidden after the last refresh.
            return this.Options[index].GetCommandState() != CommandState.Hidden;
        }

        /// <summary>Steps the selection over hidden options, wrapping at either end.</summary>
        private void MoveSelection(int step)
        {
            int count = this.Options.Length;
            // With nothing selected, a step down starts at the first option.
            int index = this.SelectedOptionsIndex < 0 ? -1 : this.SelectedOptionsIndex;
            // Each index is tried at most once. If no option is selectable, or Options is empty,
            // the selection is left as it was.
            for (int tried = 0; tried < count; tried++)
            {
                // Adding count keeps the modulo non-negative for an upward step. With three
                // options, a step down from -1 gives 0 and a step up from -1 gives 2. A step down
                // from 2 wraps to 0, and a step up from 0 gives (0 - 1 + 3) % 3 = 2.
                index = index < 0 && step < 0 ? count - 1 : (index + step + count) % count;
                if (this.IsSelectable(index))
                {
                    this.SelectedOptionsIndex = index;
                    return;
                }
            }
        }

        /// <summary>Steps the selected option's value, when it has values, wrapping at either end.</summary>
        private bool StepSelectedArgument(int step)
        {
            if (this.SelectedOptionsIndex < 0 || this.SelectedOptionsIndex >= this.Options.Length)
            {
                return false;
            }

            var argument = this.Options[this.SelectedOptionsIndex].InnerCommand as IArgumentCommand;
            if (argument == null || argument.GetCommandState() != CommandState.Enabled || argument.Options.Length == 0)
            {
                return false;
            }

            int count = argument.Options.Length;
            // With four values, stepping left from 0 gives (0 - 1 + 4) % 4 = 3, and stepping right
            // from 3 gives 0.
            argument.SelectedIndex = (argument.SelectedIndex + step + count) % count;
            return true;
        }

        private bool Execute(ICommand command, IController controller)
        {
            // A missing or disabled command returns false, so nothing runs and the press is
            // reported as unhandled.
            if (command == null || command.GetCommandState() != CommandState.Enabled)
            {
                return false;
            }

            var controllerCommand = command as ControllerCommand;
            if (controllerCommand != null)
            {
                // The command is given the controller that pressed the button before it runs.
                controllerCommand.Controller = controller;
            }

            command.Execute();
            return true;
        }
    }
}
