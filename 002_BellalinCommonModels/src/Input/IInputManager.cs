namespace Bellalin.Common.Models.Input
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Holds the game's controllers, polls them each frame and relays what they detect.
    /// </summary>
    public interface IInputManager
    {
        event EventHandler<InputEventArgs> InputDetected;

        List<IController> ConnectedControllers { get; }

        /// <summary>The touch or mouse controller, or NullController.Instance when there is none.</summary>
        IController TouchController { get; }

        void AddController(IController controller);

        void RemoveController(IController controller);

        /// <summary>Drops the controllers added after construction (network stand-ins).</summary>
        void ResetControllers();

        void Update(float elapsedTime);
    }
}
