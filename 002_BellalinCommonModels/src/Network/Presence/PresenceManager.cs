/*
 * Throttles and filters presence updates for each local profile before sending them as service
 * messages. Each Update asks the presence factory for each profile's changed presence and keeps
 * only the newest pending value per network id. Once a priority timer has run out, pending values
 * go to SendPresenceChangedMessage, which sends only when the value differs from the last one sent
 * for that player at the configured detail level and then restarts both timers.
 */
using System.Collections.Generic;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Players.Profiles;

namespace Bellalin.Common.Models.Network.Presence
{
    public class PresenceManager
    {
        /// <summary>
        /// Set into the high-priority timer after each send; for example 2 seconds means the next
        /// high-priority presence can go out 2 seconds later, while lower-priority presence waits
        /// the target average interval.
        /// </summary>
        private float minSecondsBetweenPresenceChangedCalls;
        private float targetAverageSecondsBetweenPresenceChangedCalls;

        private INetworkTransport networkTransport;
        private INetworkMessageFactory networkMessageFactory;
        private IPresenceFactory presenceFactory;
        private IPlayerProfileManager profileManager;

        /// <summary>
        /// Counted down by Update and may go negative; a value at or below zero means that priority
        /// may send now.
        /// </summary>
        private float timeUntilNextAllowedHighPriorityChallengeCallback;
        private float timeUntilNextAllowedLowPriorityChallengeCallback;
        /// <summary>
        /// Newest unsent presence per player network id; a null value marks a player whose latest
        /// presence was already handled.
        /// </summary>
        private Dictionary<ulong, PresenceData?> latestPresenceDataToFireWhenReady;
        private Dictionary<ulong, PresenceData> previouslyFiredPresenceData;

        private PresenceDetailLevel presenceDetailLevel;

        public PresenceManager(PresenceDetailLevel presenceDetailLevel,
                               float minSecondsBetweenPresenceChangedCalls,
                               float targetAverageSecondsBetweenPresenceChangedCalls, 
                               INetworkTransport networkTransport,
                               INetworkMessageFactory networkMessageFactory,
                               IPresenceFactory presenceFactory,
                               IPlayerProfileManager profileManager)
        {
            this.presenceDetailLevel = presenceDetailLevel;
            this.minSecondsBetweenPresenceChangedCalls = minSecondsBetweenPresenceChangedCalls;
            this.targetAverageSecondsBetweenPresenceChangedCalls = targetAverageSecondsBetweenPresenceChangedCalls;
            this.networkTransport = networkTransport;
            this.networkMessageFactory = networkMessageFactory;
            this.presenceFactory = presenceFactory;
            this.profileManager = profileManager;

            // Zero lets pending presence of either priority go out on the first Update.
            timeUntilNextAllowedHighPriorityChallengeCallback = 0.0f;
            timeUntilNextAllowedLowPriorityChallengeCallback = 0.0f;
            latestPresenceDataToFireWhenReady = new Dictionary<ulong, PresenceData?>();
            previouslyFiredPresenceData = new Dictionary<ulong, PresenceData>();
        }

        public void Update(float elapsedTime)
        {
            timeUntilNextAllowedHighPriorityChallengeCallback -= elapsedTime;
            timeUntilNextAllowedLowPriorityChallengeCallback -= elapsedTime;

            // With no transport or a None detail level, the factory is not queried and nothing is
            // sent.
            if (networkTransport == null || presenceDetailLevel == PresenceDetailLevel.None)
            {
                return;
            }

            foreach (IPlayerProfile profile in profileManager.Profiles)
            {
                // A null result means nothing changed for this player; a non-null one replaces any
                // older value still waiting, so only the latest presence is ever sent.
                PresenceData? presenceData = presenceFactory.GetChangedPresenceDataSinceLastQuery(profile.PlayerId);

                if (presenceData != null)
                {
                    ulong key = profile.PlayerId.NetworkId;

                    if (latestPresenceDataToFireWhenReady.ContainsKey(key))
                    {
                        latestPresenceDataToFireWhenReady[key] = presenceData;
                    }
                    else
                    {
                        latestPresenceDataToFireWhenReady.Add(key, presenceData);
                    }
                }
            }

            if (timeUntilNextAllowedHighPriorityChallengeCallback <= 0.0f || timeUntilNextAllowedLowPriorityChallengeCallback <= 0.0f)
            {
                foreach (IPlayerProfile profile in profileManager.Profiles)
                {
                    ulong key = profile.PlayerId.NetworkId;

                    if (latestPresenceDataToFireWhenReady.ContainsKey(key))
                    {
                        PresenceData? presenceData = latestPresenceDataToFireWhenReady[key];

                        if (presenceData != null)
                        {
                            // High- and low-priority presence are gated by separate timers, so a
                            // player starting a game is not held back by the longer low-priority
                            // wait.
                            if (((PresenceData) presenceData).IsHighPriorityPresence)
                            {
                                if (timeUntilNextAllowedHighPriorityChallengeCallback <= 0.0f)
                                {
                                    SendPresenceChangedMessage(key, (PresenceData)presenceData);
                                    // Cleared even when the send was suppressed as unchanged, so
                                    // the same value is not compared again.
                                    latestPresenceDataToFireWhenReady[key] = null;
                                }
                            }
                            else
                            {
                                if (timeUntilNextAllowedLowPriorityChallengeCallback <= 0.0f)
                                {
                                    SendPresenceChangedMessage(key, (PresenceData)presenceData);
                                    latestPresenceDataToFireWhenReady[key] = null;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void SendPresenceChangedMessage(ulong playerNetworkId, PresenceData presenceData)
        {
            bool presenceStateEqualsLastFiredState = true;

            if (previouslyFiredPresenceData.ContainsKey(playerNetworkId))
            {
                // With ShortScoped detail, level ids compare by their value divided by 100, so
                // levels 305 and 342 both give 3 and count as unchanged.
                if (!previouslyFiredPresenceData[playerNetworkId].IsEqual(presenceDetailLevel,
                        presenceData.ModeType, presenceData.CurrentScore,
                        presenceData.SessionState, presenceData.GameStateType,
                        presenceData.LevelId, presenceData.StarRating, presenceData.SessionPrivacy,
                        presenceData.NumberOfOpenSlots))
                {
                    presenceStateEqualsLastFiredState = false;
                    previouslyFiredPresenceData[playerNetworkId] = presenceData;
                }
            }
            else
            {
                presenceStateEqualsLastFiredState = false;
                previouslyFiredPresenceData.Add(playerNetworkId, presenceData);
            }

            // A suppressed send leaves the baseline and both timers untouched, so another player
            // can still send in the same pass.
            if (!presenceStateEqualsLastFiredState)
            {
                NetworkMessage challengeResponseMessage = networkMessageFactory.CreateNetworkPresenceChange(presenceData.PlayerId, presenceData);
                networkTransport.SendServiceMessage(challengeResponseMessage);

                // Both timers restart after any send, so with positive intervals at most one
                // message goes out per Update call across all profiles.
                timeUntilNextAllowedHighPriorityChallengeCallback = minSecondsBetweenPresenceChangedCalls;
                timeUntilNextAllowedLowPriorityChallengeCallback = targetAverageSecondsBetweenPresenceChangedCalls;
            }
        }
    }
}
