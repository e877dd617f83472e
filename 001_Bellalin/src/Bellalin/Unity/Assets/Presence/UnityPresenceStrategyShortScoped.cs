using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sessions;

namespace Bellalin.Unity.Assets.Presence
{
    /// <summary>
    /// Short presence scoped to the world: story modes name the mode and the world, not the level
    /// (presence at this detail level only changes between worlds).
    /// </summary>
    public class UnityPresenceStrategyShortScoped : UnityPresenceStrategyShort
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
            if (localizedString.Length > 0 && modeType.IsStoryMode())
            {
                localizedString = string.Format("{0} {1}", this.GetModeName(modeType), this.GetWorldNumber(levelId));
            }
        }
    }
}
