using system = System;
using collections = System.Collections.Generic;
 
namespace Bellalin.Common.Models.Tweens.Easings
{
    /// <summary>
    /// Provides easing algorithms to permit a value to change over time
    /// according to the algorithm's timing function.
    /// </summary>
    public interface IEasing
    {
        /// <summary>
        /// Provides easing for the first half of an object's transition.
        /// </summary>
        /// <param name="startingValue">The value at the start of movement.</param>
        /// <param name="targetValue">The target value.</param>
        /// <param name="targetRunTime">The total amount of time allowing for the transition (in seconds).</param>
        /// <param name="elapsedTime">The amount of time that has passed since the start of the tween.</param>
        /// <returns>The current tween's value according to the easing algorithm.</returns>
        float EaseIn(float startingValue, float targetValue, float targetRunTime, float elapsedTime);

        /// <summary>
        /// Provides easing for the second half of an object's transition.
        /// </summary>
        /// <param name="startingValue">The value at the start of movement.</param>
        /// <param name="targetValue">The target value.</param>
        /// <param name="targetRunTime">The total amount of time allowing for the transition (in seconds).</param>
        /// <param name="elapsedTime">The amount of time that has passed since the start of the tween.</param>
        /// <returns>The current tween's value according to the easing algorithm.</returns>
        float EaseOut(float startingValue, float targetValue, float targetRunTime, float elapsedTime);
    }
}
