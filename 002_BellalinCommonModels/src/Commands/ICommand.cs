namespace Bellalin.Common.Models.Commands
{
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// A menu option that a state exposes and a view shows and executes.
    /// </summary>
    public interface ICommand
    {
        /// <summary>The option's text.</summary>
        StringId Id { get; }

        /// <summary>The arguments that fill the text, or null.</summary>
        object[] GetStringArg { get; }

        CommandState GetCommandState();

        void Execute();
    }
}
