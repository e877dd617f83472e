namespace Bellalin.Common.Models.Input
{
    using System;

    /// <summary>
    /// The controller of a player that has none (closed slots, robots) and the sender of inputs
    /// that come from the screen rather than a device. It never detects input.
    /// </summary>
    public sealed class NullController : IController
    {
        public static readonly NullController Instance = new NullController();

        private NullController()
        {
            this.PlatformInputType = PlatformType.None;
        }

        public event EventHandler<InputEventArgs> InputDetected
        {
            add { }
            remove { }
        }

        public ControllerId Id
        {
            get { return ControllerId.None; }
        }

        /// <summary>Set at start to the platform's type, so prompts show its glyphs.</summary>
        public PlatformType PlatformInputType { get; set; }

        public bool IsConnected
        {
            get { return false; }
        }

        public IController LinkedController
        {
            get { return null; }
        }

        public IRumbler Rumbler
        {
            get { return NullRumbler.Instance; }
        }

        public bool IsHost { get; set; }

        public bool IsJoining { get; set; }

        /// <summary>It never detects input.</summary>
        public float TimeSinceLastInput
        {
            get { return float.MaxValue; }
        }

        public void TestForControllerConnected()
        {
        }

        public void Update(float elapsedTime)
        {
        }
    }
}
