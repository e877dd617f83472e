namespace Bellalin.Unity.Assets.Simulations
{
    /// <summary>
    /// Where a slot's local controller is in joining the game
    /// </summary>
    public enum JoinState
    {
        None,
        HaveNotJoined,
        CurrentlyJoining
    }
}
