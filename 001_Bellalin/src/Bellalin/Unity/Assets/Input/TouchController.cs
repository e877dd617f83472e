namespace Bellalin.Unity.Assets.Input
{
    using System;
    using System.Collections.Generic;
    using Common.Models.Input;
    using UnityEngine;

    /// <summary>
    /// Touch and mouse input (touches arrive as the mouse). Each Update it records where contact
    /// began this frame (PointsOfFirstContact), where it is held (PointsOfCurrentContact) and
    /// where it ended (PointsOfLastContact), in screen pixels; views read these and turn taps into
    /// actions through AddInput, which this controller raises on its next Update. The last one
    /// made is Instance.
    /// </summary>
    public class TouchController : IController
    {
        private readonly bool isEnabled;
        private readonly List<KeyValuePair<IController, ActionType>> pendingInputs = new List<KeyValuePair<IController, ActionType>>();
        private Vector2 lastPosition;

        public TouchController(bool isEnabled, IController linkedController)
        {
            this.isEnabled = isEnabled;
            this.LinkedController = linkedController;
            this.Rumbler = NullRumbler.Instance;
            this.PointsOfFirstContact = new List<Vector2>();
            this.PointsOfCurrentContact = new List<Vector2>();
            this.PointsOfLastContact = new List<Vector2>();
            Instance = this;
        }

        public static TouchController Instance { get; private set; }

        public event EventHandler<InputEventArgs> InputDetected;

        public ControllerId Id
        {
            get { return ControllerId.TouchOrMouse; }
        }

        public PlatformType PlatformInputType
        {
            get { return PlatformType.Touch; }
        }

        public bool IsConnected { get; private set; }

        public IController LinkedController { get; private set; }

        public IRumbler Rumbler { get; private set; }

        public bool IsHost { get; set; }

        public bool IsJoining { get; set; }

        public float TimeSinceLastInput { get; private set; }

        /// <summary>Points where a touch or click began this frame.</summary>
        public List<Vector2> PointsOfFirstContact { get; private set; }

        /// <summary>Points being touched or clicked now.</summary>
        public List<Vector2> PointsOfCurrentContact { get; private set; }

        /// <summary>Points where a touch or click ended this frame.</summary>
        public List<Vector2> PointsOfLastContact { get; private set; }

        /// <summary>
        /// Queues an action from this controller.
        /// </summary>
        public void AddInput(ActionType action)
        {
            this.AddInput(this, action);
        }

        /// <summary>
        /// Queues an action on behalf of a controller (e.g. the player whose board was tapped).
        /// </summary>
        public void AddInput(IController controller, ActionType action)
        {
            this.pendingInputs.Add(new KeyValuePair<IController, ActionType>(controller ?? this, action));
        }

        public void TestForControllerConnected()
        {
            this.IsConnected = this.isEnabled;
        }

        public void Update(float elapsedTime)
        {
            this.TimeSinceLastInput += elapsedTime;
            this.TestForControllerConnected();

            this.PointsOfFirstContact.Clear();
            this.PointsOfCurrentContact.Clear();
            this.PointsOfLastContact.Clear();
            if (this.IsConnected)
            {
                Vector2 position = UnityEngine.Input.mousePosition;
                if (UnityEngine.Input.GetMouseButtonDown(0))
                {
                    this.PointsOfFirstContact.Add(position);
                }
                if (UnityEngine.Input.GetMouseButton(0))
                {
                    this.PointsOfCurrentContact.Add(position);
                    this.lastPosition = position;
                }
                if (UnityEngine.Input.GetMouseButtonUp(0))
                {
                    this.PointsOfLastContact.Add(this.lastPosition);
                }
                if (this.PointsOfFirstContact.Count > 0 || this.PointsOfCurrentContact.Count > 0)
                {
                    this.TimeSinceLastInput = 0f;
                }
            }

            if (this.pendingInputs.Count == 0)
            {
                return;
            }
            var inputs = this.pendingInputs.ToArray();
            this.pendingInputs.Clear();
            foreach (var input in inputs)
            {
                this.TimeSinceLastInput = 0f;
                var handler = this.InputDetected;
                if (handler != null)
                {
                    handler(this, new InputEventArgs(input.Key, input.Value, 0, InputConstraint.None));
                }
            }
        }
    }
}
