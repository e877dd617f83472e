using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// Something on screen that belongs to a player, such as a simulation, next to which the
    /// player's voice state is drawn
    /// </summary>
    public interface IPlayerHost
    {
        /// <summary>
        /// Gets the player
        /// </summary>
        IPlayer Player { get; }

        /// <summary>
        /// Gets the horizontal position for things drawn beside the player's ship
        /// </summary>
        float HelpXOffset { get; }
    }
}
