namespace Bellalin.Common.Models.PuzzleMode.Worlds
{
    /// <summary>
    /// How the bosses of a boss level gather on the map
    /// </summary>
    public enum BossOrientation
    {
        PassingHorizontal,
        TransitioningUp
    }
}
