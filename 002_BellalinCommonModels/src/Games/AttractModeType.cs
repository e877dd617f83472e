namespace Bellalin.Common.Models.Games
{
    /// <summary>
    /// Which attract mode an idle state starts.
    /// </summary>
    public enum AttractModeType
    {
        None,
        Title,
        Freeplay
    }
}
