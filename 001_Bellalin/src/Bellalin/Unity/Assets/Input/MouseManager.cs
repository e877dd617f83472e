namespace Bellalin.Unity.Assets.Input
{
    using UnityEngine;

    /// <summary>
    /// Tracks whether the mouse is in use: it is active while it has moved or clicked within the
    /// last few seconds, and Opacity (for items that show only for the mouse) fades in while it is
    /// active and out after it rests.
    /// </summary>
    public class MouseManager : MonoBehaviour
    {
        /// <summary>Seconds without movement after which the mouse counts as resting.</summary>
        private const float IdleSeconds = 3f;

        /// <summary>Opacity change per second.</summary>
        private const float FadeSpeed = 4f;

        private static MouseManager instance;
        private Vector3 lastPosition;
        private float idleTime = IdleSeconds;

        /// <summary>
        /// The scene's mouse manager; one is made the first time it is asked for.
        /// </summary>
        public static MouseManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var managerObject = new GameObject("MouseManager");
                    DontDestroyOnLoad(managerObject);
                    instance = managerObject.AddComponent<MouseManager>();
                }
                return instance;
            }
        }

        public bool IsActive
        {
            get { return this.idleTime < IdleSeconds; }
        }

        /// <summary>0 while the mouse rests, rising to 1 while it is used.</summary>
        public float Opacity { get; private set; }

        public void Awake()
        {
            this.lastPosition = UnityEngine.Input.mousePosition;
        }

        public void Update()
        {
            Vector3 position = UnityEngine.Input.mousePosition;
            bool used = position != this.lastPosition ||
                UnityEngine.Input.GetMouseButton(0) || UnityEngine.Input.GetMouseButton(1) || UnityEngine.Input.GetMouseButton(2);
            this.lastPosition = position;
            this.idleTime = used ? 0f : this.idleTime + Time.deltaTime;

            float step = FadeSpeed * Time.deltaTime;
            this.Opacity = Mathf.Clamp(this.IsActive ? this.Opacity + step : this.Opacity - step, 0f, 1f);
        }
    }
}
