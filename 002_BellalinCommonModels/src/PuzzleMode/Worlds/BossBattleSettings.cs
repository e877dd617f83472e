#region

using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Levels;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Utilities;
using Bellalin.Common.Utilities;

#endregion

namespace Bellalin.Common.Models.PuzzleMode.Worlds {
    /// <summary>
    ///     Match mode settings for a boss battle.
    /// </summary>
    internal class BossBattleSettings : MatchModeSettings {
        #region Public Properties

        public List<AvatarType> Bosses { get; private set; }
        public int SlotOffset { get; private set; }
        public BossOrientation BossOrientation { get; private set; }

        #endregion

        #region Private methods

        /// <summary>
        /// Flash time shrinks as deaths climb within each cycle of NumberOfDeathsToConsecutiveHits,
        /// then resets. The literal 3 is separate from that constant, so if the constant changes,
        /// the two can disagree and the multiplier can go to zero or below.
        /// </summary>
        private static Func<int, float> CalculateFlashTime =
            (int numberOfDeaths) => {
                // Deaths counted modulo the cycle length; zero deaths gives the full 3 steps.
                var numberOfDeathsToConsecutiveHit = 3f -
                                                     numberOfDeaths %
                                                     GameplayConstants.NumberOfDeathsToConsecutiveHits;

                return
                    numberOfDeathsToConsecutiveHit *
                    GameplayConstants.AdditionalFlashingDuration;
            };

        #endregion
    }
}
