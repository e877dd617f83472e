/*
 * Queues the actions received for a remote player and replays them in Update as InputDetected
 * events. ScheduleAction wraps each action at once in InputEventArgs that name this controller as
 * sender, so every action queued before an Update is raised during that Update. The controller
 * reports itself connected until Disconnect, which also drops anything still queued.
 */
namespace Bellalin.Common.Models.Input
{
    using System;
    using System.Collections.Generic;
    using Bellalin.Common.Models.Players;

    /// <summary>
    /// The stand-in controller of a remote player. Each Update detects the scheduled actions in
    /// the order they came, with their tick and constraint, unless input is paused.
    /// </summary>
    public class NetworkController : INetworkController
    {
        private readonly Queue<InputEventArgs> scheduledActions = new Queue<InputEventArgs>();

        public NetworkController(PlayerId playerId)
        {
            this.PlayerId = playerId;
            // Connected from creation; TestForControllerConnected does nothing, so only Disconnect
            // clears this.
            this.IsConnected = true;
        }

        public event EventHandler<InputEventArgs> InputDetected;

        public PlayerId PlayerId { get; private set; }

        public ControllerId Id
        {
            get { return ControllerId.Network; }
        }

        public PlatformType PlatformInputType
        {
            get { return PlatformType.Network; }
        }

        public bool IsConnected { get; private set; }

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

        public float TimeSinceLastInput { get; private set; }

        public bool PauseInput { get; set; }

        public void ScheduleAction(uint tick, ActionType action, InputConstraint inputConstraint)
        {
            this.scheduledActions.Enqueue(new InputEventArgs(this, action, tick, inputConstraint));
        }

        public void Clear()
        {
            this.scheduledActions.Clear();
        }

        public void Disconnect()
        {
            // Clearing first keeps queued actions of a departed player from being raised by a
            // later Update.
            this.Clear();
            this.IsConnected = false;
        }

        public void TestForControllerConnected()
        {
        }

        public void Update(float elapsedTime)
        {
            this.TimeSinceLastInput += elapsedTime;
            // PauseInput is checked before each dequeue, so a handler that sets it stops the drain
            // and the remaining actions wait for a later Update; TimeSinceLastInput is reset only
            // when an action is actually raised.
            while (!this.PauseInput && this.scheduledActions.Count > 0)
            {
                this.TimeSinceLastInput = 0f;
                var args = this.scheduledActions.Dequeue();
                var handler = this.InputDetected;
                if (handler != null)
                {
                    handler(this, args);
                }
            }
        }
    }
}
