namespace Bellalin.Common.Models.Commands
{
    /// <summary>
    /// How a menu command shows and whether it can be chosen.
    /// </summary>
    public enum CommandState
    {
        Enabled,
        Disabled,
        Hidden,
        Visible,
        Selected,
        Highlighted,
        GreyedOut,
        ReadOnly,
        Deactivated,
        NotAllowed,
        Default
    }
}
