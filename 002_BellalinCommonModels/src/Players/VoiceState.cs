namespace Bellalin.Common.Models.Players
{
    /// <summary>
    /// A player's voice chat state as shown next to the player.
    /// </summary>
    public enum VoiceState
    {
        NotSupported,
        Quiet,
        Talking,
        Muted
    }
}
