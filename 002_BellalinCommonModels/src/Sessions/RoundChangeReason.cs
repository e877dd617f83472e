namespace Bellalin.Common.Models.Sessions
{
    /// <summary>
    /// Why a network session moved to another round id.
    /// </summary>
    public enum RoundChangeReason
    {
        GameStart,
        RoundChange,
        GameStop,
        GameInProgress,
        SettingsChange
    }
}
