using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;

namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// A message shown over a simulation until it is marked as finished
    /// </summary>
    public abstract class SimulationMessage
    {
        /// <summary>
        /// Seconds a message takes to fade in or out
        /// </summary>
        private const float FadeTime = 0.25f;

        /// <summary>
        /// Gets or sets the kind of message
        /// </summary>
        public SimulationMessageType Name { get; set; }

        /// <summary>
        /// Gets or sets what the message shows: a StringId or a string description
        /// </summary>
        public object Argument { get; set; }

        /// <summary>
        /// Gets or sets the kind of controller, for button prompts
        /// </summary>
        public PlatformType PlatformInputType { get; set; }

        /// <summary>
        /// Gets or sets the platform, for button prompts
        /// </summary>
        public PlatformServicesType PlatformSystemType { get; set; }

        /// <summary>
        /// Gets or sets whether the message is drawn on a wide board
        /// </summary>
        public bool IsWide { get; set; }

        /// <summary>
        /// Gets how visible the message is
        /// </summary>
        public float Opacity { get; private set; }

        /// <summary>
        /// Gets whether the message has been marked as finished
        /// </summary>
        public bool IsFinished { get; private set; }

        /// <summary>
        /// Gets whether the message has faded out after finishing
        /// </summary>
        public bool IsGone
        {
            get { return IsFinished && Opacity <= 0f; }
        }

        /// <summary>
        /// Starts fading the message out
        /// </summary>
        public void MarkAsFinished()
        {
            IsFinished = true;
        }

        /// <summary>
        /// Fades the message in, or out once finished
        /// </summary>
        public virtual void Update(float elapsedTime)
        {
            var step = elapsedTime / FadeTime;
            Opacity = IsFinished ? System.Math.Max(0f, Opacity - step) : System.Math.Min(1f, Opacity + step);
        }
    }
}
