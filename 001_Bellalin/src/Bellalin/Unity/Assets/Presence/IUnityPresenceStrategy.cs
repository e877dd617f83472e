/*
 * Declares a strategy that turns session and game details into a presence type and a localized
 * presence string.
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Sessions;
using Bellalin.Unity.Assets.Lobby;

namespace Bellalin.Unity.Assets.Presence
{
    public interface IUnityPresenceStrategy
    {
        /// <summary>
        /// presenceType is passed by ref, so the caller's value is an input that an implementation
        /// may keep or replace; localizedString must be assigned before returning.
        /// </summary>
        void DeterminePresence(ModeType modeType, int currentScore, SessionState sessionState, GameStateType gameStateType, int levelId, int starRating, SessionPrivacy sessionPrivacy, int numberOfOpenSlots, ref PresenceType? presenceType, out string localizedString);
    }
}
