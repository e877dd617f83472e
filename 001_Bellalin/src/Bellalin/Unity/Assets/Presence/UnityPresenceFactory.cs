/*
 * Keeps a per-player record of presence data and hands out each change only once. The constructor
 * picks a presence strategy from the detail level. SetPresenceForPlayer builds a PresenceData
 * through CreatePresenceData, which asks that strategy for the presence type and localized text.
 * It stores the result in two dictionaries keyed by the player's network id. One holds the latest
 * data so that unchanged updates are skipped; the other holds the newest unread change, which
 * GetChangedPresenceDataSinceLastQuery returns and then clears, so a poller sees each change at
 * most once.
 */
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Sessions;
using System.Collections.Generic;

namespace Bellalin.Unity.Assets.Presence
{
    public class UnityPresenceFactory : IPresenceFactory
    {
        /// <summary>
        /// Chosen once in the constructor and used by every CreatePresenceData call.
        /// </summary>
        private readonly IUnityPresenceStrategy presenceStrategy;

        /// <summary>
        /// Latest data per network id, compared against on each SetPresenceForPlayer call to detect
        /// a change.
        /// </summary>
        private Dictionary<ulong, PresenceData> playerNetworkIdToLatestPresenceDataLookup;

        /// <summary>
        /// Newest change not yet read per network id, or null once read. Entries are set to null
        /// rather than removed, so this dictionary keeps the same keys as the latest-data lookup.
        /// </summary>
        private Dictionary<ulong, PresenceData?> playerNetworkIdToLastQueriedChangedPresenceData;

        private PresenceDetailLevel presenceDetailLevel;

        public UnityPresenceFactory(PresenceDetailLevel presenceDetailLevel)
        {
            this.presenceDetailLevel = presenceDetailLevel;
            this.playerNetworkIdToLatestPresenceDataLookup = new Dictionary<ulong, PresenceData>();
            this.playerNetworkIdToLastQueriedChangedPresenceData = new Dictionary<ulong, PresenceData?>();

            // HardCodedUnknown and Base share the base strategy, which leaves the localized string
            // empty.
            switch (presenceDetailLevel)
            {
                case PresenceDetailLevel.Long:
                    {
                        this.presenceStrategy = new UnityPresenceStrategyLong();
                        break;
                    }

                case PresenceDetailLevel.Short:
                    {
                        this.presenceStrategy = new UnityPresenceStrategyShort();
                        break;
                    }

                case PresenceDetailLevel.ShortScoped:
                    {
                        this.presenceStrategy = new UnityPresenceStrategyShortScoped();
                        break;
                    }

                case PresenceDetailLevel.HardCodedUnknown:
                case PresenceDetailLevel.Base:
                    {
                        this.presenceStrategy = new UnityPresenceStrategyBase();
                        break;
                    }
            }
        }

        public void SetPresenceForPlayer(
            PlayerId playerId, 
            ModeType modeType, 
            int currentScore,
            SessionState sessionState,
            Common.Models.Games.GameStateType gameStateType,
            int levelId,
            int starRating,
            SessionPrivacy sessionPrivacy,
            int numberOfOpenSlots)
        {
            if (this.playerNetworkIdToLatestPresenceDataLookup.ContainsKey(playerId.NetworkId))
            {
                PresenceData data = this.playerNetworkIdToLatestPresenceDataLookup[playerId.NetworkId];

                // Rebuilds only when the stored data differs from the new values. An unchanged
                // update leaves any pending change, or the null marker, as it was.
                if (!data.IsEqual(this.presenceDetailLevel, modeType, currentScore, sessionState, gameStateType, levelId, starRating, sessionPrivacy, numberOfOpenSlots))
                {
                    // Passing null lets the strategy pick the presence type from scratch.
                    PresenceData newData = this.CreatePresenceData(playerId, null, modeType, currentScore, sessionState, gameStateType, levelId, starRating, sessionPrivacy, numberOfOpenSlots);
                    this.playerNetworkIdToLatestPresenceDataLookup[playerId.NetworkId] = newData;
                    this.playerNetworkIdToLastQueriedChangedPresenceData[playerId.NetworkId] = newData;
                }
            }
            else
            {
                // First update for this player: both lookups get the same data, so the first query
                // reports it as a change.
                PresenceData newData = this.CreatePresenceData(playerId, null, modeType, currentScore, sessionState, gameStateType, levelId, starRating, sessionPrivacy, numberOfOpenSlots);
                this.playerNetworkIdToLatestPresenceDataLookup.Add(playerId.NetworkId, newData);
                this.playerNetworkIdToLastQueriedChangedPresenceData.Add(playerId.NetworkId, newData);
            }
        }

        /// <summary>
        /// Several updates between queries collapse into the newest one. A player who was never set
        /// returns null, and so does a second query with no update in between.
        /// </summary>
        public PresenceData? GetChangedPresenceDataSinceLastQuery(PlayerId playerId)
        {
            if (!this.playerNetworkIdToLastQueriedChangedPresenceData.ContainsKey(playerId.NetworkId))
            {
                return null;
            }

            PresenceData? currentChangedPresenceData = this.playerNetworkIdToLastQueriedChangedPresenceData[playerId.NetworkId];

            this.playerNetworkIdToLastQueriedChangedPresenceData[playerId.NetworkId] = null;

            return currentChangedPresenceData;
        }

        /// <summary>
        /// The base strategy fills the presence type only when it has no value, so a non-null
        /// potentialPresenceType from the caller is kept. Reading .Value relies on the strategy
        /// leaving a value set.
        /// </summary>
        public PresenceData CreatePresenceData(PlayerId playerId, PresenceType? potentialPresenceType, ModeType modeType, int currentScore, SessionState sessionState, Common.Models.Games.GameStateType gameStateType, int levelId, int starRating, SessionPrivacy sessionPrivacy, int numberOfOpenSlots)
        {
            string localizedString;
            this.presenceStrategy.DeterminePresence(modeType, currentScore, sessionState, gameStateType, levelId, starRating, sessionPrivacy, numberOfOpenSlots, ref potentialPresenceType, out localizedString);

            return new PresenceData(playerId, potentialPresenceType.Value, modeType, currentScore, sessionState, gameStateType, levelId, starRating, sessionPrivacy, numberOfOpenSlots, localizedString);
        }
    }
}
