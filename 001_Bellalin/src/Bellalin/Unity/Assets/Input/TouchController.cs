namespace Bellalin.Unity.Assets.Input
{
    using System;
    using System.Collections.Generic;
    using Common.Models.Input;
    using UnityEngine;

    /// <summary>
    /// Touch and mouse input, as relayed by the platform's TumbleTouchEventForwarder. Each Update
    /// it records where contact began since the last Update (PointsOfFirstContact), where it is
    /// held (PointsOfCurrentContact) and where it ended (PointsOfLastContact), in world units;
    /// views read these and turn taps into actions through AddInput, which this controller raises
    /// on its next Update. The last one made is Instance.
    /// </summary>
    public class TouchController : IController
    {
        private readonly bool isEnabled;
        private readonly List<KeyValuePair<IController, ActionType>> pendingInputs = new List<KeyValuePair<IController, ActionType>>();
        private readonly Dictionary<int, Vector2> touches = new Dictionary<int, Vector2>();
        private readonly List<Vector2> pendingFirstContacts = new List<Vector2>();
        private readonly List<Vector2> pendingLastContacts = new List<Vector2>();

        public TouchController(bool isEnabled, IController linkedController)
        {
            this.isEnabled = isEnabled;
            this.LinkedController = linkedController;
            this.Rumbler = NullRumbler.Instance;
            this.PointsOfFirstContact = new List<Vector2>();
            this.PointsOfCurrentContact = new List<TouchContact>();
            this.PointsOfLastContact = new List<Vector2>();
            Instance = this;

            var forwarder = TumbleTouchEventForwarder.Instance;
            if (forwarder != null)
            {
                forwarder.TouchesBegan += this.OnTouchesBegan;
                forwarder.TouchesMoved += this.OnTouchesMoved;
                forwarder.TouchesEnded += this.OnTouchesEnded;
                forwarder.TouchesCancelled += this.OnTouchesCancelled;
            }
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

        /// <summary>Points where a touch or click began since the last Update.</summary>
        public List<Vector2> PointsOfFirstContact { get; private set; }

        /// <summary>Points being touched or clicked now.</summary>
        public List<TouchContact> PointsOfCurrentContact { get; private set; }

        /// <summary>Points where a touch or click ended since the last Update.</summary>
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
                this.PointsOfFirstContact.AddRange(this.pendingFirstContacts);
                foreach (var position in this.touches.Values)
                {
                    this.PointsOfCurrentContact.Add(new TouchContact(position));
                }
                this.PointsOfLastContact.AddRange(this.pendingLastContacts);
                if (this.PointsOfFirstContact.Count > 0 || this.PointsOfCurrentContact.Count > 0)
                {
                    this.TimeSinceLastInput = 0f;
                }
            }
            this.pendingFirstContacts.Clear();
            this.pendingLastContacts.Clear();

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

        private void OnTouchesBegan(object sender, TumbleTouchEventArgs e)
        {
            for (var i = 0; i < Math.Min(e.NumberOfTouches, e.TouchPositions.Length); i++)
            {
                var position = ToWorld(e.TouchPositions[i]);
                this.touches[e.TouchIds[i]] = position;
                this.pendingFirstContacts.Add(position);
            }
        }

        private void OnTouchesMoved(object sender, TumbleTouchEventArgs e)
        {
            for (var i = 0; i < Math.Min(e.NumberOfTouches, e.TouchPositions.Length); i++)
            {
                this.touches[e.TouchIds[i]] = ToWorld(e.TouchPositions[i]);
            }
        }

        private void OnTouchesEnded(object sender, TumbleTouchEventArgs e)
        {
            for (var i = 0; i < Math.Min(e.NumberOfTouches, e.TouchPositions.Length); i++)
            {
                this.touches.Remove(e.TouchIds[i]);
                this.pendingLastContacts.Add(ToWorld(e.TouchPositions[i]));
            }
        }

        /// <summary>
        /// A cancelled touch lets go without counting as a release.
        /// </summary>
        private void OnTouchesCancelled(object sender, TumbleTouchEventArgs e)
        {
            for (var i = 0; i < Math.Min(e.NumberOfTouches, e.TouchPositions.Length); i++)
            {
                this.touches.Remove(e.TouchIds[i]);
            }
        }

        /// <summary>
        /// Screen pixels to the world units that the views compare with their positions, through
        /// the main camera at the depth LayoutManager projects screen points to (15).
        /// </summary>
        private static Vector2 ToWorld(Common.Models.Utilities.Vector2 screenPosition)
        {
            return Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.X, screenPosition.Y, 15f));
        }
    }
}
