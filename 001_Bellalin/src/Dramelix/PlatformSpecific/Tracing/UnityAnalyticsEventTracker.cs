/*
 * Reports selected game events to Unity Analytics as named custom events, each with a small
 * dictionary of parameters, usually the level id and the player's network id. SetPrimaryUser
 * registers the network id as the analytics user id and notes success in a local log file. Events
 * this tracker does not report are implemented as empty methods, so that both tracker interfaces
 * are satisfied.
 */
using UnityEngine;
using UnityEngine.Analytics;
using Bellalin.Common.Models.Achievements;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Games.Modes;
using static Bellalin.Common.Models.Games.States.TrialExpired;
using System.Collections.Generic;
using Dramelix.PlatformSpecific.Achievements;

namespace Dramelix.PlatformSpecific.Tracing
{
    public class UnityAnalyticsEventTracker : IEventTracker, ISteamEventTracker
    {
        public UnityAnalyticsEventTracker()
        {
        }

        /// <summary>
        /// The user id is the network id as text. The log line is appended only when Unity returns
        /// Ok.
        /// </summary>
        public void SetPrimaryUser(PlayerId playerId)
        {
            AnalyticsResult result = Analytics.SetUserId(playerId.NetworkId.ToString());
            // Any exception from the file write is caught and dropped, so a logging problem does
            // not reach the caller.
            try
            {
                if (result == AnalyticsResult.Ok)
                {
                    System.IO.File.AppendAllText("DramelixLogs.txt", "Analytics enabled\r\n");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Achievements are not sent as analytics events here.
        /// </summary>
        public void AchievementComplete(PlayerId playerId, AchievementId achievementId)
        {
        }

        public void BoardEmptied(PlayerId playerId, ModeType modeType)
        {
            // not processed for this implementation
        }

        public void MultiplayerMatchEnd(
            PlayerId playerId, 
            bool isWinner, 
            ModeType modeType, 
            int modifiers, 
            int onlinePlayerCount, 
            int nightmareBotCount)
        {
            // not processed for this implementation
        }

        public void PracticePuzzleCompleted(PlayerId playerId, int levelId, int moves, int difficulty, float timeInSeconds)
        {
            // not processed for this implementation
        }

        public void RankCompleted(PlayerId playerId, int completedRank)
        {
            // not processed for this implementation
        }

        public void QuestCompleted(PlayerId playerId, int completedQuestCount, int totalQuests, int completedLevelCount, int completedWorldsCount)
        {
            // not processed for this implementation
        }

        /// <summary>
        /// Only the level id, moves, time and player id are sent; the quest, level and world counts
        /// are accepted but not included.
        /// </summary>
        public void StoryPuzzleCompleted(
            PlayerId playerId, 
            int levelId, 
            int moves, 
            float timeInSeconds, 
            int completedQuestCount, 
            int totalQuests, 
            int completedLevelCount, 
            int completedWorldsCount)
        {
            string eventKey = "LevelCompleted1";

            AnalyticsResult result = Analytics.CustomEvent(eventKey, new Dictionary<string, object>
            {
                { "LevelId", levelId },
                { "Moves", moves },
                { "TimeInSeconds", timeInSeconds },
                { "PlayerId", playerId.NetworkId }
            });
        }

        /// <summary>
        /// The upsell reason is sent as its underlying integer value rather than as the enum.
        /// </summary>
        public void SkuUpgraded(
            PlayerId playerId, 
            int oldSku, 
            int newSku, 
            UpsellReason upsellReason)
        {
            string eventKey = "SkuUpgraded";

            AnalyticsResult result = Analytics.CustomEvent(eventKey, new Dictionary<string, object>
            {
                { "OldSku", oldSku },
                { "NewSku", newSku },
                { "Reason", (int)upsellReason },
                { "PlayerId", playerId.NetworkId }
            });
        }

        /// <summary>
        /// Sent with an empty parameter dictionary, so only the occurrence itself is recorded.
        /// </summary>
        public void FriendsKeyGenerated()
        {
            string eventKey = "FriendsKeyGenerated";

            AnalyticsResult result = Analytics.CustomEvent(eventKey, new Dictionary<string, object>());
        }

        public void FriendsKeyCopied()
        {
            string eventKey = "FriendsKeyCopied";

            AnalyticsResult result = Analytics.CustomEvent(eventKey, new Dictionary<string, object>());
        }

        /// <summary>
        /// Nothing is queued, because each event is sent as soon as its method is called.
        /// </summary>
        public void Update(float elapsedTime)
        {
            // not processed for this implementation
        }

        /// <summary>
        /// Reported under the event name LifeLost, which differs from the method name.
        /// </summary>
        public void OnResetUsed(PlayerId playerId, int levelId)
        {
            string eventKey = "LifeLost";

            AnalyticsResult result = Analytics.CustomEvent(eventKey, new Dictionary<string, object>
            {
                { "LevelId", levelId },
                { "PlayerId", playerId.NetworkId }
            });
        }

        /// <summary>
        /// This handler and the lives and ad handlers after it share one shape: a fixed event name
        /// plus LevelId and PlayerId.
        /// </summary>
        public void OnPlayerOutOfLives(PlayerId playerId, int levelId)
        {
            string eventKey = "OutOfLives";

            AnalyticsResult result = Analytics.CustomEvent(eventKey, new Dictionary<string, object>
            {
                { "LevelId", levelId },
                { "PlayerId", playerId.NetworkId }
            });
        }

        public void OnPlayerGivenLives(PlayerId playerId, int levelId)
        {
            string eventKey = "GivenLives";

            AnalyticsResult result = Analytics.CustomEvent(eventKey, new Dictionary<string, object>
            {
                { "LevelId", levelId },
                { "PlayerId", playerId.NetworkId }
            });
        }

        public void OnPlayerPurchasedLives(PlayerId playerId, int levelId)
        {
            string eventKey = "PurchasedLives";

            AnalyticsResult result = Analytics.CustomEvent(eventKey, new Dictionary<string, object>
            {
                { "LevelId", levelId },
                { "PlayerId", playerId.NetworkId }
            });
        }

        public void OnPlayerWatchedAd(PlayerId playerId, int levelId)
        {
            string eventKey = "WatchedAd";

            AnalyticsResult result = Analytics.CustomEvent(eventKey, new Dictionary<string, object>
            {
                { "LevelId", levelId },
                { "PlayerId", playerId.NetworkId }
            });
        }

        /// <summary>
        /// Cancellations are recorded under PurchaseCanceled, with the same level and player fields
        /// as purchases.
        /// </summary>
        public void OnPlayerCanceledPurchase(PlayerId playerId, int levelId)
        {
            string eventKey = "PurchaseCanceled";

            AnalyticsResult result = Analytics.CustomEvent(eventKey, new Dictionary<string, object>
            {
                { "LevelId", levelId },
                { "PlayerId", playerId.NetworkId }
            });
        }
    }
}
