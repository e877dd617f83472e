/*
 * Builds the match settings for a boss battle. The mode type, the story puzzle format and loading
 * the board from the puzzle factory are fixed, while avatars, player types, slot offset, boss
 * orientation, lives and optional stats come from the caller. The constructor also derives the
 * list of bosses from the avatar slots. It installs a static function, shared by every instance,
 * that sets how long a respawn flash lasts.
 */
#region

using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;

#endregion

namespace Bellalin.Common.Models.PuzzleMode.Worlds {
    /// <summary>
    ///     Match mode settings for a boss battle.
    /// </summary>
    internal class BossBattleSettings : MatchModeSettings {
        #region Constructors

        public BossBattleSettings(ConfigurationModifierSettings configurationModifierSettings, AvatarType?[] avatars, PlayerType?[] playerTypes, int slotOffset, BossOrientation bossOrientation, int numberOfLives, StatType? timeStat, StatType? resetsStat) {
            ModeType = Games.Modes.ModeType.PuzzleBossBattle;
            PuzzleFormat = PuzzleFormat.Story;
            LoadBoardFromPuzzleFactory = true;
            MatchLimitSetting = new MatchModeLimitSettings(new[] { 0 }, 0, configurationModifierSettings);
            Avatars = avatars;
            PlayerTypes = playerTypes;
            SlotOffset = slotOffset;
            BossOrientation = bossOrientation;
            NumberOfLives = numberOfLives;
            TimeForRespawn = CalculateFlashTime;
            TimeStat = timeStat;
            ResetsStat = resetsStat;
            Bosses = new List<AvatarType>();
            // A slot counts as a boss when it holds an avatar and its player type is not Local,
            // which includes a null player type. playerTypes must be at least as long as avatars,
            // or indexing throws.
            for (int i = 0; i < avatars.Length; i++) {
                if (avatars[i].HasValue && playerTypes[i] != PlayerType.Local) {
                    Bosses.Add(avatars[i].Value);
                }
            }
        }

        #endregion

        #region Public Properties

        public AvatarType?[] Avatars { get; private set; }
        public PlayerType?[] PlayerTypes { get; private set; }
        public StatType? TimeStat { get; private set; }
        public StatType? ResetsStat { get; private set; }

        public List<AvatarType> Bosses { get; private set; }
        public int SlotOffset { get; private set; }
        public BossOrientation BossOrientation { get; private set; }

        #endregion

        #region Private methods

        /// <summary>
        /// The result is (3 minus deaths modulo NumberOfDeathsToConsecutiveHits) times
        /// AdditionalFlashingDuration. So zero deaths gives three durations, each further death
        /// takes one off, and the value returns to three whenever deaths reach a multiple of that
        /// constant.
        /// </summary>
        private static Func<int, float> CalculateFlashTime =
            (int numberOfDeaths) => {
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
