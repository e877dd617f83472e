namespace Bellalin.Common.Models.Medals
{
    using Bellalin.Common.Models.Challenges;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// An award for a result in one game, worth experience.
    /// </summary>
    public interface IMedal
    {
        ChallengeAndMedalId Id { get; }

        StringId Name { get; }

        /// <summary>The arguments of the name's text for the player.</summary>
        object[] GetArgsFor(IPlayer player, float multiplier);

        /// <summary>The experience the player gets, scaled by the multiplier.</summary>
        int GetXpFor(IPlayer player, float multiplier);
    }
}
