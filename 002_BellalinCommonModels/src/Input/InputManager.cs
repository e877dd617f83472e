/*
 * Keeps a list of controllers and subscribes to each one's InputDetected when it is added, so
 * every detection is re-raised through this manager's own event with the original sender. Update
 * polls each controller in turn, and that polling is where controllers raise their detections. The
 * controllers given at construction are remembered apart from the rest, so ResetControllers drops
 * only those added later. The touch or mouse controller is kept out of ConnectedControllers and is
 * reached through TouchController instead.
 */
namespace Bellalin.Common.Models.Input
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Holds the game's controllers, polls them each frame and relays what they detect through
    /// InputDetected.
    /// </summary>
    public class InputManager : IInputManager
    {
        /// <summary>
        /// A copy of the constructor's list, so later changes to the caller's list do not change
        /// what ResetControllers keeps.
        /// </summary>
        private readonly List<IController> initialControllers;
        private readonly List<IController> controllers = new List<IController>();

        public InputManager(List<IController> controllers)
        {
            this.initialControllers = new List<IController>(controllers);
            foreach (var controller in controllers)
            {
                // Going through AddController means a controller listed twice is stored and
                // subscribed only once.
                this.AddController(controller);
            }
        }

        public event EventHandler<InputEventArgs> InputDetected;

        /// <summary>
        /// The connected controllers, touch excluded (it is reached through TouchController).
        /// </summary>
        public List<IController> ConnectedControllers
        {
            get
            {
                var connected = new List<IController>();
                foreach (var controller in this.controllers)
                {
                    // A new list is built on every get, so callers may change it without touching
                    // the manager's state.
                    if (controller.IsConnected && controller.Id != ControllerId.TouchOrMouse)
                    {
                        connected.Add(controller);
                    }
                }

                return connected;
            }
        }

        public IController TouchController
        {
            get
            {
                foreach (var controller in this.controllers)
                {
                    if (controller.Id == ControllerId.TouchOrMouse)
                    {
                        return controller;
                    }
                }

                // NullController.Instance is returned rather than null, so callers need no null
                // check; if several touch controllers exist, the first added wins.
                return NullController.Instance;
            }
        }

        public void AddController(IController controller)
        {
            // Without this check a second subscription would relay each detection twice.
            if (this.controllers.Contains(controller))
            {
                return;
            }

            this.controllers.Add(controller);
            controller.InputDetected += this.OnInputDetected;
        }

        public void RemoveController(IController controller)
        {
            // Remove returns false for an unknown controller, so the handler is only detached from
            // controllers this manager subscribed to.
            if (this.controllers.Remove(controller))
            {
                controller.InputDetected -= this.OnInputDetected;
            }
        }

        public void ResetControllers()
        {
            // Iterates a copy because RemoveController changes the list, which would otherwise
            // throw during enumeration.
            foreach (var controller in this.controllers.ToArray())
            {
                if (!this.initialControllers.Contains(controller))
                {
                    this.RemoveController(controller);
                }
            }
        }

        public void Update(float elapsedTime)
        {
            // Copied: a handler may add or remove controllers.
            foreach (var controller in this.controllers.ToArray())
            {
                controller.Update(elapsedTime);
            }
        }

        private void OnInputDetected(object sender, InputEventArgs e)
        {
            // Reading the event into a local keeps a handler removed between the null check and
            // the call from causing a null dereference.
            var handler = this.InputDetected;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
