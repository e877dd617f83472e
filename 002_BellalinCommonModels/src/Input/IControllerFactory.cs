namespace Bellalin.Common.Models.Input
{
    /// <summary>
    /// Makes the engine's controller for a platform's controller definition.
    /// </summary>
    public interface IControllerFactory
    {
        IController Create(ControllerId controllerId, string name, PlatformType platformType, IControllerConnection connection, IRumbler rumbler);
    }
}
