namespace Bellalin.Common.Models.Games
{
    /// <summary>
    /// How a requested state joins the state stack.
    /// </summary>
    public enum GameStateChangeType
    {
        /// <summary>Clears the stack and makes the state its only entry.</summary>
        NavigateTo,

        /// <summary>Puts the state on top of the current one, which stays below it.</summary>
        Push,

        /// <summary>Leaves the current state; with a target type, pops down to that type.</summary>
        Pop,

        /// <summary>Replaces the current state.</summary>
        Replace,

        /// <summary>Replaces the topmost state that is not an overlay.</summary>
        ReplaceNonOverlay,

        /// <summary>Shows the state in the alert slot, above everything else.</summary>
        Alert,

        /// <summary>Applies the change once the current front state has left.</summary>
        QueueAfterFront
    }
}
