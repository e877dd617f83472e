using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// Makes the simulation of a player in a match
    /// </summary>
    public interface ISimulationFactory
    {
        /// <summary>
        /// Makes a simulation
        /// </summary>
        /// <param name="player">The player it belongs to</param>
        /// <param name="x">Horizontal position of the board</param>
        /// <param name="animateEnter">Delay before the board rises into view, or null to start in place</param>
        /// <param name="delayedEnter">True to start hidden until shown</param>
        /// <param name="slot">Seat of the player, 0 to 3</param>
        /// <param name="isThumbnail">True for a small preview board</param>
        /// <param name="thumbnailSlot">Place of the preview</param>
        ISimulation Create(IPlayer player, float x, float? animateEnter, bool delayedEnter, int slot, bool isThumbnail, int thumbnailSlot);
    }
}
