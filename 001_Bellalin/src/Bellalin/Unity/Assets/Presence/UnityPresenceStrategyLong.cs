/*
 * Extends the short presence text. It keeps the base string, then appends the star rating for
 * story modes, or the score when it is above zero for other modes. For multiplayer modes with free
 * slots, it also appends the open-slot count in square brackets. For example, a multiplayer
 * non-story mode named "Battle" with score 1200 and 2 open slots reads "Battle (1200) [2]".
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Sessions;

namespace Bellalin.Unity.Assets.Presence
{
    /// <summary>
    /// Short presence with the score and, for story levels, the stars earned; multiplayer
    /// sessions add the number of open slots.
    /// </summary>
    public class UnityPresenceStrategyLong : UnityPresenceStrategyShort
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
            base.LocalizePresenceType(modeType, currentScore, sessionState, gameStateType, levelId, starRating, sessionPrivacy, numberOfOpenSlots, ref presenceType, out localizedString);
            // An empty base string means no presence text. Returning here keeps it empty instead
            // of producing something like " (3*)".
            if (localizedString.Length == 0)
            {
                return;
            }

            if (modeType.IsStoryMode())
            {
                // Story modes show stars even at zero, e.g. "Level (0*)".
                localizedString = string.Format("{0} ({1}*)", localizedString, starRating);
            }
            else if (currentScore > 0)
            {
                localizedString = string.Format("{0} ({1})", localizedString, currentScore);
            }

            // The slot count is added after the score or stars, so it always comes last.
            if (modeType.IsMultiplayer() && numberOfOpenSlots > 0)
            {
                localizedString = string.Format("{0} [{1}]", localizedString, numberOfOpenSlots);
            }
        }
    }
}
