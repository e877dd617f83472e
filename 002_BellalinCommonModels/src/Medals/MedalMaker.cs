namespace Bellalin.Common.Models.Medals
{
    using System;
    using System.Collections.Generic;
    using Bellalin.Common.Models.Games.Modes;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Stats;

    /// <summary>
    /// Gives out the medals after a game and describes them. The catalogue lists every medal the
    /// game knows; the tree defines none yet (no medal ids, names or counting stats exist past
    /// ChallengeAndMedalId.Null), so it is empty and a game awards none.
    /// </summary>
    public sealed class MedalMaker
    {
        /// <summary>Every medal, in the order the medal screens list them.</summary>
        public static readonly Medal[] Catalogue = new Medal[0];

        /// <summary>
        /// The medals each player earned in a game of the mode, one entry per player in order; a
        /// player without medals has an empty array. Each award raises the medal's count stat.
        /// </summary>
        public Utilities.Tuple<IPlayer, IMedal[]>[] AwardMedals(ModeType modeType, int maxStatForMatch, IPlayer[] players)
        {
            var awards = new Utilities.Tuple<IPlayer, IMedal[]>[players.Length];
            for (int i = 0; i < players.Length; i++)
            {
                var earned = new List<IMedal>();
                foreach (Medal medal in Catalogue)
                {
                    if (Array.IndexOf(medal.Modes, modeType) >= 0 && medal.IsEarnedBy(players[i], maxStatForMatch))
                    {
                        players[i].Stats.Increment(medal.TimesEarnedStat);
                        earned.Add(medal);
                    }
                }

                awards[i] = new Utilities.Tuple<IPlayer, IMedal[]>(players[i], earned.ToArray());
            }

            return awards;
        }

        public static StringId ToLongDescription(IMedal medal)
        {
            var known = medal as Medal;
            return known != null ? known.LongDescription : medal.Name;
        }

        public static StatType GetStatForMedal(IMedal medal)
        {
            var known = medal as Medal;
            if (known == null)
            {
                throw new ArgumentException("Not a medal of the catalogue: " + medal.Id);
            }

            return known.TimesEarnedStat;
        }
    }
}
