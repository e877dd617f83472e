namespace Bellalin.Common.Models.Commands
{
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// A menu option with a value chosen from a list (a checkbox or radio buttons).
    /// </summary>
    public interface IArgumentCommand : ICommand
    {
        /// <summary>The text each value is shown with.</summary>
        StringId OptionId { get; }

        object[] Options { get; }

        /// <summary>Setting it picks that option and reports the change.</summary>
        int SelectedIndex { get; set; }

        /// <summary>Shows two options as radio buttons instead of a checkbox.</summary>
        bool ForceRadioButton { get; set; }
    }
}
