namespace Bellalin.Common.Models.Commands
{
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// The difficulty row of the practice puzzle menu. The difficulty is changed with left and
    /// right on the menu itself, so executing the row does nothing.
    /// </summary>
    public class PuzzleDifficultyCommand : ICommand
    {
        public StringId Id
        {
            get { return StringId.Level_Difficulty; }
        }

        public object[] GetStringArg
        {
            get { return null; }
        }

        public CommandState GetCommandState()
        {
            return CommandState.Enabled;
        }

        public void Execute()
        {
        }
    }
}
