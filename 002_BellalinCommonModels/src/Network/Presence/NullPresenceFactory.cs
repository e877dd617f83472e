/*
 * Presence factory that does nothing: setting presence is ignored, no change is reported and every
 * created presence is the empty value, whatever arguments are passed.
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Sessions;

namespace Bellalin.Common.Models.Network.Presence
{
	public class NullPresenceFactory : IPresenceFactory
	{
		public void SetPresenceForPlayer(PlayerId playerId, ModeType modeType, int currentScore, SessionState sessionState, GameStateType gameStateType, int levelId, int starRating, SessionPrivacy sessionPrivacy, int numberOfOpenSlots)
		{
		}

		public PresenceData? GetChangedPresenceDataSinceLastQuery(PlayerId playerId)
		{
			// Null tells callers there is no changed presence data for this player.
			return null;
		}

		public PresenceData CreatePresenceData(PlayerId playerId, PresenceType? potentialPresenceType, ModeType modeType, int currentScore, SessionState sessionState, GameStateType gameStateType, int levelId, int starRating, SessionPrivacy sessionPrivacy, int numberOfOpenSlots)
		{
			return PresenceData.Empty;
		}
	}
}
