namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// Tests on action flag sets.
    /// </summary>
    public static class ActionTypeHelpers
    {
        /// <summary>
        /// True when the action carries any of the flags in <paramref name="flags"/>.
        /// </summary>
        public static bool Matches(this ActionType action, ActionType flags)
        {
            return (action & flags) != ActionType.None;
        }
    }
}
