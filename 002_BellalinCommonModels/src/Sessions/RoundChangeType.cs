namespace Bellalin.Common.Models.Sessions
{
    /// <summary>
    /// What a <see cref="RoundChangeEventArgs"/> announces.
    /// </summary>
    public enum RoundChangeType
    {
        GameStart,
        RoundOver,
        GameOver
    }
}
