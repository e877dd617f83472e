namespace Bellalin.Common.Models.Commands
{
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// A menu option whose icon and description change while it is shown.
    /// </summary>
    public interface IDynamnicCommand : ICommand
    {
        IconId Icon { get; }

        IStringDescription Description { get; }
    }
}
