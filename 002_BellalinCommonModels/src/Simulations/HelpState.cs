namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// Which hint a new player is shown over the ship
    /// </summary>
    public enum HelpState
    {
        None,
        Move,
        Fire,
        Snap,
        RaiseMarathonGlass
    }
}
