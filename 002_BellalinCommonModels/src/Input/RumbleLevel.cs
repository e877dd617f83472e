namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// How hard a controller shakes.
    /// </summary>
    public enum RumbleLevel
    {
        WhoaNelly
    }
}
