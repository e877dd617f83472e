namespace Bellalin.Common.Models.Medals
{
    using System;
    using Bellalin.Common.Models.Challenges;
    using Bellalin.Common.Models.Games.Modes;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Stats;

    /// <summary>
    /// A medal given in some modes to players whose stat for the game reaches a threshold; the
    /// stat that counts how often it was earned is raised with it.
    /// </summary>
    public sealed class Medal : IMedal
    {
        private readonly Func<IPlayer, int, bool> isEarned;

        public Medal(ChallengeAndMedalId id, StringId name, StringId longDescription, StatType timesEarnedStat, int xp, ModeType[] modes, Func<IPlayer, int, bool> isEarned)
        {
            this.Id = id;
            this.Name = name;
            this.LongDescription = longDescription;
            this.TimesEarnedStat = timesEarnedStat;
            this.Xp = xp;
            this.Modes = modes;
            this.isEarned = isEarned;
        }

        public ChallengeAndMedalId Id { get; private set; }

        public StringId Name { get; private set; }

        public StringId LongDescription { get; private set; }

        public StatType TimesEarnedStat { get; private set; }

        public int Xp { get; private set; }

        /// <summary>The modes the medal can be earned in.</summary>
        public ModeType[] Modes { get; private set; }

        /// <summary>Whether the player earned it, given the best stat of the game.</summary>
        public bool IsEarnedBy(IPlayer player, int maxStatForMatch)
        {
            return this.isEarned(player, maxStatForMatch);
        }

        public object[] GetArgsFor(IPlayer player, float multiplier)
        {
            return new object[] { this.GetXpFor(player, multiplier) };
        }

        public int GetXpFor(IPlayer player, float multiplier)
        {
            return (int)Math.Round(this.Xp * multiplier);
        }
    }
}
