namespace Bellalin.Common.Models.Input
{
    using System;

    /// <summary>
    /// A source of player input: a local device, touch, or a network player's stand-in.
    /// </summary>
    public interface IController
    {
        /// <summary>Raised for each action the controller detects.</summary>
        event EventHandler<InputEventArgs> InputDetected;

        ControllerId Id { get; }

        PlatformType PlatformInputType { get; }

        bool IsConnected { get; }

        /// <summary>The controller whose player this one also acts for, or null.</summary>
        IController LinkedController { get; }

        IRumbler Rumbler { get; }

        /// <summary>The controller of the player who hosts the session.</summary>
        bool IsHost { get; set; }

        /// <summary>Its player is signing in to join a session.</summary>
        bool IsJoining { get; set; }

        /// <summary>Seconds since the controller last detected input.</summary>
        float TimeSinceLastInput { get; }

        void TestForControllerConnected();

        void Update(float elapsedTime);
    }
}
