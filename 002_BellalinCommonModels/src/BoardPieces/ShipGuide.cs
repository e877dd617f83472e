namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// The guide drawn from the ship up to the block it aims at
    /// </summary>
    public class ShipGuide
    {
        /// <summary>
        /// Creates a guide that shows every colour
        /// </summary>
        public ShipGuide()
        {
            GuideColorMask = 255;
            DoubleShotSecondaryGuideColorMask = 255;
            Opacity = 1f;
        }

        /// <summary>
        /// Gets or sets the colours shown by the guide
        /// </summary>
        public byte GuideColorMask { get; set; }

        /// <summary>
        /// Gets or sets the colours shown for the second shot of a double shot
        /// </summary>
        public byte DoubleShotSecondaryGuideColorMask { get; set; }

        /// <summary>
        /// Gets or sets whether the guide is shown
        /// </summary>
        public bool ShowGuide { get; set; }

        /// <summary>
        /// Gets or sets how visible the guide is
        /// </summary>
        public float Opacity { get; set; }

        /// <summary>
        /// Gets the time left on the guide's pulse
        /// </summary>
        public float PulseTime { get; private set; }

        /// <summary>
        /// Gets whether the guide is fading in
        /// </summary>
        public bool IsFadingIn { get; private set; }

        /// <summary>
        /// Fades the guide in from nothing
        /// </summary>
        public void FadeIn()
        {
            Opacity = 0f;
            IsFadingIn = true;
        }

        /// <summary>
        /// Stops a fade in, showing the guide fully
        /// </summary>
        public void CancelFadeIn()
        {
            IsFadingIn = false;
            Opacity = 1f;
        }

        /// <summary>
        /// Starts a pulse of the guide
        /// </summary>
        public void Pulse()
        {
            PulseTime = 0.5f;
        }

        /// <summary>
        /// Advances the pulse
        /// </summary>
        public void Update(float elapsedTime)
        {
            PulseTime = PulseTime > elapsedTime ? PulseTime - elapsedTime : 0f;
            if (IsFadingIn)
            {
                Opacity = System.Math.Min(1f, Opacity + elapsedTime * 2f);
                IsFadingIn = Opacity < 1f;
            }
        }
    }
}
