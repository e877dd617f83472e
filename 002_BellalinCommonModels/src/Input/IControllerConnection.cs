namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// Tells whether the device behind a controller is plugged in.
    /// </summary>
    public interface IControllerConnection
    {
        bool IsConnected { get; }
    }
}
