/*
 * Builds a UnityController, attaches the given connection and keeps the controller's own rumbler
 * when null is passed.
 */
namespace Bellalin.Unity.Assets.Input
{
    using Common.Models.Input;

    public class UnityControllerFactory : IControllerFactory
    {
        public IController Create(
            ControllerId controllerId,
            string name,
            PlatformType platformType,
            IControllerConnection connection,
            IRumbler rumbler)
        {
            var controller = new UnityController(controllerId, name, platformType);
            controller.ControllerConnection = connection;
            if (rumbler != null)
            {
                controller.Rumbler = rumbler;
            }
            // This runs only after the connection is attached, because the check reads
            // ControllerConnection.
            controller.TestForControllerConnected();
            return controller;
        }
    }
}
