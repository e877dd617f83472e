using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Sessions;

namespace Bellalin.Common.Models.Network.Presence
{
    /// <summary>
    /// Works out what each local player is doing, for the platform's presence display.
    /// </summary>
    public interface IPresenceFactory
    {
        void SetPresenceForPlayer(PlayerId playerId, ModeType modeType, int currentScore, SessionState sessionState, GameStateType gameStateType, int levelId, int starRating, SessionPrivacy sessionPrivacy, int numberOfOpenSlots);

        /// <summary>
        /// Returns the presence set since the last query, or null when nothing changed.
        /// </summary>
        PresenceData? GetChangedPresenceDataSinceLastQuery(PlayerId playerId);

        PresenceData CreatePresenceData(PlayerId playerId, PresenceType? potentialPresenceType, ModeType modeType, int currentScore, SessionState sessionState, GameStateType gameStateType, int levelId, int starRating, SessionPrivacy sessionPrivacy, int numberOfOpenSlots);
    }
}
