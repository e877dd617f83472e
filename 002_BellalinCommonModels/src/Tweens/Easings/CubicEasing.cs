namespace Bellalin.Common.Models.Tweens.Easings
{
    /// <summary>
    /// Cubic easing: slow at the start, slow at the end, or both (Ease).
    /// </summary>
    public class CubicEasing : IEasing
    {
        public float EaseIn(float startingValue, float targetValue, float targetRunTime, float elapsedTime)
        {
            float t = Progress(targetRunTime, elapsedTime);
            return startingValue + ((targetValue - startingValue) * t * t * t);
        }

        public float EaseOut(float startingValue, float targetValue, float targetRunTime, float elapsedTime)
        {
            float t = Progress(targetRunTime, elapsedTime) - 1f;
            return startingValue + ((targetValue - startingValue) * ((t * t * t) + 1f));
        }

        /// <summary>
        /// Eases in over the first half of the run time and out over the second.
        /// </summary>
        public static float Ease(float startingValue, float targetValue, float targetRunTime, float elapsedTime)
        {
            float t = Progress(targetRunTime, elapsedTime) * 2f;
            float change = targetValue - startingValue;
            if (t < 1f)
            {
                return startingValue + (change / 2f * t * t * t);
            }

            t -= 2f;
            return startingValue + (change / 2f * ((t * t * t) + 2f));
        }

        /// <summary>
        /// Elapsed time as a fraction of the run time, from 0 to 1.
        /// </summary>
        internal static float Progress(float targetRunTime, float elapsedTime)
        {
            if (targetRunTime <= 0f || elapsedTime >= targetRunTime)
            {
                return 1f;
            }

            return elapsedTime <= 0f ? 0f : elapsedTime / targetRunTime;
        }
    }
}
