using System;

namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// Tells that a simulation has started respawning or has spawned
    /// </summary>
    public class SpawningEventArgs : EventArgs
    {
        /// <summary>
        /// The simulation's player has spawned with a new board
        /// </summary>
        public static readonly SpawningEventArgs Spawned = new SpawningEventArgs(false);

        /// <summary>
        /// The simulation has begun its respawn countdown
        /// </summary>
        public static readonly SpawningEventArgs StartingRespawn = new SpawningEventArgs(true);

        private SpawningEventArgs(bool isStartingRespawn)
        {
            IsStartingRespawn = isStartingRespawn;
        }

        /// <summary>
        /// Gets whether the respawn is only starting
        /// </summary>
        public bool IsStartingRespawn { get; private set; }
    }
}
