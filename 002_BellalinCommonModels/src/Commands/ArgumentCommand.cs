namespace Bellalin.Common.Models.Commands
{
    using System;
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// A menu option with a value chosen from a list. Choosing a value (by setting SelectedIndex
    /// or executing, which steps to the next value) calls the change handler with it.
    /// </summary>
    public class ArgumentCommand<T> : IArgumentCommand
    {
        private readonly Action<ArgumentCommand<T>, T> onChanged;
        private readonly Func<T, CommandState> getCommandState;
        private readonly T[] options;
        private readonly object[] boxedOptions;
        private int selectedIndex;

        public ArgumentCommand(StringId id, StringId optionId, Action<ArgumentCommand<T>, T> onChanged, Func<T, CommandState> getCommandState, T selectedOption, params T[] options)
        {
            this.Id = id;
            this.OptionId = optionId;
            this.onChanged = onChanged;
            this.getCommandState = getCommandState;
            this.options = options;
            // Boxed once, so views that compare options by reference find the same objects.
            this.boxedOptions = new object[options.Length];
            Array.Copy(options, this.boxedOptions, options.Length);
            // A value not in the list leaves the first one selected.
            this.selectedIndex = Math.Max(0, Array.IndexOf(options, selectedOption));
        }

        public StringId Id { get; private set; }

        public StringId OptionId { get; private set; }

        public object[] GetStringArg
        {
            get { return null; }
        }

        public bool ForceRadioButton { get; set; }

        public object[] Options
        {
            get { return this.boxedOptions; }
        }

        public T SelectedOption
        {
            get { return this.options[this.selectedIndex]; }
        }

        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }

            set
            {
                if (value == this.selectedIndex)
                {
                    return;
                }

                this.selectedIndex = value;
                this.onChanged(this, this.SelectedOption);
            }
        }

        public CommandState GetCommandState()
        {
            return this.getCommandState(this.SelectedOption);
        }

        /// <summary>
        /// Steps to the next value, wrapping round.
        /// </summary>
        public void Execute()
        {
            this.SelectedIndex = (this.selectedIndex + 1) % this.options.Length;
        }
    }
}
