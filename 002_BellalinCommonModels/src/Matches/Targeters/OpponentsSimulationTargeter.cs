/*
 * Builds a new list of the source's opponents that are still playing, in the order of the given
 * players; the list is empty when none qualify.
 */
namespace Bellalin.Common.Models.Matches.Targeters
{
    using System.Collections.Generic;

    using Bellalin.Common.Models.Players;

    /// <summary>
    /// An attack reaches every other player whose board is still playing.
    /// </summary>
    public class OpponentsSimulationTargeter : ISimulationTargeter
    {
        public List<IPlayer> GetTargets(IPlayer source, List<IPlayer> players)
        {
            List<IPlayer> targets = new List<IPlayer>();
            foreach (IPlayer player in players)
            {
                // Compares by reference to drop the source, and skips players that have no board
                // yet.
                if (player != source && player.Simulation != null && player.Simulation.IsActivelyPlaying)
                {
                    targets.Add(player);
                }
            }

            return targets;
        }
    }
}
