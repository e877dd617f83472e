namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// A condition the simulation must meet before a scheduled action is applied.
    /// </summary>
    public enum InputConstraint
    {
        None,
        NotAnimating,
        NotAnimatingBoard,
        BoardEmpty
    }
}
