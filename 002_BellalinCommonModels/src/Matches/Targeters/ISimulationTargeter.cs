namespace Bellalin.Common.Models.Matches.Targeters
{
    using System.Collections.Generic;

    using Bellalin.Common.Models.Players;

    /// <summary>
    /// Decides whose boards a player's attack reaches.
    /// </summary>
    public interface ISimulationTargeter
    {
        List<IPlayer> GetTargets(IPlayer source, List<IPlayer> players);
    }
}
