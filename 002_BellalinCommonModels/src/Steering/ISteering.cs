using system = System;
using collections = System.Collections.Generic;
 
using api = Bellalin.Common.Models.Utilities;
namespace Bellalin.Common.Models.Steering
{
    /// <summary>
    /// Steering behavior to move game objects.
    /// </summary>
    public interface ISteering
    {
        /// <summary>
        /// Steers to one point from another.
        /// </summary>
        /// <param name="position">The object's current position.</param>
        /// <param name="target">The target position.</param>
        /// <param name="velocity">The object's current velocity.</param>
        /// <returns>Updated position.</returns>
        api.Vector3 Steer(api.Vector3 position, api.Vector3 target, api.Vector3 velocity);
    }
}
