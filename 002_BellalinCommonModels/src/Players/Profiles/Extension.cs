/*
 * Stores a match mode's limit choice in the profile property for that mode. The limit is converted
 * to a LimitSettings first, and each of the six supported modes writes its own profile property.
 * Any other ModeType throws ArgumentOutOfRangeException and leaves the profile unchanged.
 */
using System;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Players.Profiles
{
    public static class Extension
    {
        public static void UpdatePlayerSettings(this IPlayerProfile profile, MatchModeSettings matchModeSettings)
        {
            // The conversion runs before the mode is checked, so it happens even for a mode that
            // then throws.
            LimitSettings limitSettings = LimitSettings.CreateFromMatchModeLimitSettings(matchModeSettings.MatchLimitSetting);

            switch (matchModeSettings.ModeType)
            {
                case ModeType.Freeplay:
                    profile.FreeplaySettings = limitSettings;
                    break;
                case ModeType.Elimination:
                    profile.EliminationSettings = limitSettings;
                    break;
                case ModeType.PuzzleRace:
                    profile.PuzzleRaceSettings = limitSettings;
                    break;
                case ModeType.TugOfWar:
                    profile.TugOfWarSettings = limitSettings;
                    break;
                case ModeType.InfinitePuzzle:
                    profile.InfinipuzzleSettings = limitSettings;
                    break;
                case ModeType.PracticePuzzle:
                    profile.PracticePuzzleSettings = limitSettings;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
