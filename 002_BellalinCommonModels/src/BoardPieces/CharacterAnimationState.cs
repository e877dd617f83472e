namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// Animation the ship's character is showing
    /// </summary>
    public enum CharacterAnimationState
    {
        Idle,
        BootUp,
        BootUpComplete,
        JustShot
    }
}
