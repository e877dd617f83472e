namespace Bellalin.Common.Models.Tweens.Easings
{
    using System;

    /// <summary>
    /// Elastic easing: the value overshoots the target and springs back to it.
    /// </summary>
    public class ElasticEasing : IEasing
    {
        /// <summary>How far BackOut overshoots (about 10%).</summary>
        private const float BackOvershoot = 1.70158f;

        public float EaseIn(float startingValue, float targetValue, float targetRunTime, float elapsedTime)
        {
            float t = CubicEasing.Progress(targetRunTime, elapsedTime);
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? startingValue : targetValue;
            }

            const float Period = 0.3f;
            t -= 1f;
            float change = targetValue - startingValue;
            return startingValue - (change * (float)(Math.Pow(2, 10 * t) * Math.Sin((t - (Period / 4f)) * (2 * Math.PI) / Period)));
        }

        public float EaseOut(float startingValue, float targetValue, float targetRunTime, float elapsedTime)
        {
            return Ease(startingValue, targetValue, targetRunTime, elapsedTime);
        }

        /// <summary>
        /// Springs past the target and settles on it (elastic out).
        /// </summary>
        public static float Ease(float startingValue, float targetValue, float targetRunTime, float elapsedTime)
        {
            float t = CubicEasing.Progress(targetRunTime, elapsedTime);
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? startingValue : targetValue;
            }

            const float Period = 0.3f;
            float change = targetValue - startingValue;
            return startingValue + change + (change * (float)(Math.Pow(2, -10 * t) * Math.Sin((t - (Period / 4f)) * (2 * Math.PI) / Period)));
        }

        /// <summary>
        /// Overshoots the target once and comes back to it (back out).
        /// </summary>
        public static float BackOut(float startingValue, float targetValue, float targetRunTime, float elapsedTime)
        {
            float t = CubicEasing.Progress(targetRunTime, elapsedTime) - 1f;
            return startingValue + ((targetValue - startingValue) * ((t * t * (((BackOvershoot + 1f) * t) + BackOvershoot)) + 1f));
        }
    }
}
