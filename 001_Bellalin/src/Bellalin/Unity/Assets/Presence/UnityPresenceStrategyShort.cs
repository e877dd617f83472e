/*
 * Builds the presence line for what the player is doing. A missing, Base or HardCodedUnknown
 * presence type gives empty text. Otherwise the text is the world-and-level identifier in story
 * modes and the mode's localized name in every other mode. The remaining parameters are not read
 * here; they are passed through so that subclasses calling this base, such as the long and
 * world-scoped strategies, can use them.
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sessions;

namespace Bellalin.Unity.Assets.Presence
{
    /// <summary>
    /// Presence text naming what the player is doing: the world and level in story modes, the
    /// mode's name otherwise.
    /// </summary>
    public class UnityPresenceStrategyShort : UnityPresenceStrategyBase
    {
        protected override void LocalizePresenceType(
            ModeType modeType,
            int currentScore,
            SessionState sessionState,
            GameStateType gameStateType,
            int levelId,
            int starRating,
            SessionPrivacy sessionPrivacy,
            int numberOfOpenSlots,
            ref PresenceType? presenceType,
            out string localizedString)
        {
            // Base and unknown presences carry no text.
            if (!presenceType.HasValue || presenceType.Value == PresenceType.Base || presenceType.Value == PresenceType.HardCodedUnknown)
            {
                // The result is empty rather than null because subclasses read its Length right
                // after calling this base.
                localizedString = string.Empty;
                return;
            }

            // GetModeName is used here only for non-story modes, while the world-scoped subclass
            // also calls it for story modes.
            localizedString = modeType.IsStoryMode() ? this.GetWorldAndLevelIdentifier(levelId) : this.GetModeName(modeType);
        }

        /// <summary>
        /// Gets the localized name of a mode: this game's modes by the names their settings use,
        /// other modes through GetLocalizedGameModeName.
        /// </summary>
        protected string GetModeName(ModeType modeType)
        {
            // Several mode types share one string. For example, Freeplay, Battle, BattleMode and
            // Elimination all read as the Battle name.
            switch (modeType)
            {
                case ModeType.Freeplay:
                case ModeType.Battle:
                case ModeType.BattleMode:
                case ModeType.Elimination:
                    return Resources.Strings.Localize(StringId.Battle);
                // These three mode types all read as Story.
                case ModeType.StandardStoryPuzzle:
                case ModeType.PuzzleBossBattle:
                case ModeType.SpecialPortraitModeBossBattle:
                    return Resources.Strings.Localize(StringId.Story);
                case ModeType.PracticePuzzle:
                    return Resources.Strings.Localize(StringId.PracticePuzzles);
                case ModeType.Marathon:
                    return Resources.Strings.Localize(StringId.Marathon);
                case ModeType.PuzzleRace:
                    return Resources.Strings.Localize(StringId.PuzzleRace);
                case ModeType.InfinitePuzzle:
                // InfinitePuzzleStory is named the same as InfinitePuzzle.
                case ModeType.InfinitePuzzleStory:
                    return Resources.Strings.Localize(StringId.Infinipuzzle);
                case ModeType.Heartbeat:
                    return Resources.Strings.Localize(StringId.Heartbeat);
                case ModeType.TugOfWar:
                    return Resources.Strings.Localize(StringId.TugOfWar);
                default:
                    // Any mode not listed above falls back to the shared name lookup
                    // GetLocalizedGameModeName.
                    return this.GetLocalizedGameModeName(modeType);
            }
        }
    }
}
