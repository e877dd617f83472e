namespace Bellalin.Common.Models.Matches.Targeters
{
    using System.Collections.Generic;

    using Bellalin.Common.Models.Players;

    /// <summary>
    /// The targeter of a network session: only the host picks targets, with the targeter of the
    /// session's mode; the other machines learn the targets from the host's match actions.
    /// </summary>
    public class NetworkSimulationTargeter : ISimulationTargeter
    {
        /// <summary>
        /// The mode's targeter; null once the session is closed.
        /// </summary>
        public ISimulationTargeter SimulationTargeter { get; set; }

        public bool IsLocalPlayerHost { get; set; }

        public List<IPlayer> GetTargets(IPlayer source, List<IPlayer> players)
        {
            if (!this.IsLocalPlayerHost || this.SimulationTargeter == null)
            {
                return new List<IPlayer>();
            }

            return this.SimulationTargeter.GetTargets(source, players);
        }
    }
}
