namespace Bellalin.Common.Models.Tweens
{
    /// <summary>
    /// Makes tweens.
    /// </summary>
    public static class TweenFactory
    {
        /// <summary>
        /// A tween that moves in a straight line from one value to another.
        /// </summary>
        public static Tween Tween(float startingValue, float targetValue, float duration)
        {
            return new Tween(startingValue, targetValue, duration, null);
        }
    }
}
