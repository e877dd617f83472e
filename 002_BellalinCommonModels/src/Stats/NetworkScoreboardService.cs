/*
 * Serves scoreboard reads and high-score writes over the network and keeps a time-limited cache of
 * fetched pages. FetchScores is the cached entry point: it looks up an entry keyed by scoreboard
 * id, scoreboard type and player id. On a miss, an expired entry or an error result, it disposes
 * the old entries and issues new requests through GetScores, optionally for every configured type
 * at once. SaveHighScore checks the cached pages to skip scores that do not beat the player's
 * listed score, then drops every cached page for that scoreboard.
 */
namespace Bellalin.Common.Models.Stats
{
   using System;
   using System.Collections.Generic;
   using Bellalin.Common.Models.Network;
   using Bellalin.Common.Models.Network.Messages;
   using Bellalin.Common.Models.Players.Profiles;
   
   public class NetworkScoreboardService : IScoreboardService
   {
      /// <summary>
      /// Parallel lists: scoreboardTimes[i] is when scoreboardResults[i] was requested, so every
      /// Add and RemoveAt must touch both lists at the same index.
      /// </summary>
      private readonly List<IScoreboardGetResult> scoreboardResults = new List<IScoreboardGetResult>();
      private readonly List<DateTime> scoreboardTimes = new List<DateTime>();
      private readonly INetworkMessageFactory networkMessageFactory;
      private readonly INetworkTransport networkTransport;
      private readonly IPlayerProfileFactory playerProfileFactory;
      private readonly bool prefetchOtherScoreboardTypes;
      private readonly float scoreboardCacheTimeInMinutes;
      private readonly ScoreboardType[] scoreboardsToUse;

      public NetworkScoreboardService(INetworkMessageFactory networkMessageFactory, INetworkTransport networkTransport, IPlayerProfileFactory playerProfileFactory, bool prefetchOtherScoreboardTypes, float scoreboardCacheTimeInMinutes, ScoreboardType[] scoreboardsToUse)
      {
         this.networkMessageFactory = networkMessageFactory;
         this.networkTransport = networkTransport;
         this.playerProfileFactory = playerProfileFactory;
         this.prefetchOtherScoreboardTypes = prefetchOtherScoreboardTypes;
         this.scoreboardCacheTimeInMinutes = scoreboardCacheTimeInMinutes;
         this.scoreboardsToUse = scoreboardsToUse;
      }

      /// <summary>
      /// Returns null unless the score belongs to a local network profile and IsScoreWorthy passes.
      /// IsScoreWorthy must run before InvalidateCache, because it reads the cached pages that the
      /// invalidation disposes; in the other order every score would pass.
      /// </summary>
      public IScoreboardSetResult SaveHighScore(ScoreboardId scoreboardId, IScore score)
      {
         INetworkProfile profile = score.PlayerProfile as INetworkProfile;
         if (profile != null && score.PlayerProfile.HasNetworkProfile && profile.IsLocal && this.IsScoreWorthy(score))
         {
            this.InvalidateCache(scoreboardId);
            return new NetworkScoreboardSetResult(scoreboardId, score, this.networkMessageFactory, this.networkTransport);
         }
         return null;
      }

      public IScoreboardGetResult GetScores(IPlayerProfile profile, ScoreboardId scoreboardId, int pageOffset, int pageSize, ScoreboardType scoreboardType)
      {
         // Builds a fresh request on every call with no caching; FetchScores wraps this with the
         // cache and always asks for page offset 0.
         return new NetworkScoreboardResult(profile, pageOffset, pageSize, scoreboardId, scoreboardType, this.networkMessageFactory, this.networkTransport, this.playerProfileFactory);
      }

      public IScoreboardGetResult FetchScores(ScoreboardId scoreboardId, ScoreboardType scoreboardType, int pageSize, IPlayerProfile profile)
      {
         // Example: with a cache time of 5 minutes, an entry stored 3 minutes ago is returned as
         // is, while one stored 6 minutes ago falls through to a refetch.
         TimeSpan cacheDuration = TimeSpan.FromMinutes(this.scoreboardCacheTimeInMinutes);
         DateTime now = DateTime.Now;
         
         for (int i = 0; i < this.scoreboardResults.Count; i++)
         {
            if (this.scoreboardResults[i].ScoreboardId == scoreboardId && this.scoreboardResults[i].ScoreboardType == scoreboardType && this.scoreboardResults[i].PlayerId == profile.PlayerId)
            {
               // Only the first matching entry is examined. An Error result is never served from
               // the cache, so a failed request is retried on the next call.
               if (this.scoreboardResults[i].ScoreboardResultState != ScoreboardResultState.Error)
               {
                  if (now - this.scoreboardTimes[i] < cacheDuration)
                  {
                     return this.scoreboardResults[i];
                  }
               }
               break;
            }
         }
         ScoreboardType[] typesToUse = this.scoreboardsToUse;
         for (int j = 0; j < typesToUse.Length; j++)
         {
            ScoreboardType typeToFetch = typesToUse[j];
            // With prefetching on, every type in scoreboardsToUse is refetched, even types whose
            // cached entries were still fresh; with it off, only the requested type is.
            if (this.prefetchOtherScoreboardTypes || typeToFetch == scoreboardType)
            {
               for (int i = 0; i < this.scoreboardResults.Count; i++)
               {
                  if (this.scoreboardResults[i].ScoreboardId == scoreboardId && this.scoreboardResults[i].ScoreboardType == typeToFetch && this.scoreboardResults[i].PlayerId == profile.PlayerId)
                  {
                     this.scoreboardResults[i].Dispose();
                     this.scoreboardResults.RemoveAt(i);
                     this.scoreboardTimes.RemoveAt(i);
                     // Step back after RemoveAt so the element that shifted into slot i is not
                     // skipped.
                     i--;
                  }
               }
               this.scoreboardResults.Add(this.GetScores(profile, scoreboardId, 0, pageSize, typeToFetch));
               this.scoreboardTimes.Add(now);
            }
         }
         // Searches from the end so the entry just appended wins. If no entry for the requested
         // type exists, the exception below is thrown.
         for (int k = this.scoreboardResults.Count - 1; k >= 0; k--)
         {
            if (this.scoreboardResults[k].ScoreboardId == scoreboardId && this.scoreboardResults[k].ScoreboardType == scoreboardType && this.scoreboardResults[k].PlayerId == profile.PlayerId)
            {
               return this.scoreboardResults[k];
            }
         }
         throw new InvalidOperationException("Some thread race condition invalidated cache before we returned result");
      }

      /// <summary>
      /// A null scoreboardType removes every type cached for the id, and each removed result is
      /// disposed.
      /// </summary>
      private void InvalidateCache(ScoreboardId scoreboardId, ScoreboardType? scoreboardType = null)
      {
         for (int i = 0; i < this.scoreboardResults.Count; i++)
         {
            if (this.scoreboardResults[i].ScoreboardId == scoreboardId && (!scoreboardType.HasValue || scoreboardType.GetValueOrDefault() == this.scoreboardResults[i].ScoreboardType))
            {
               this.scoreboardResults[i].Dispose();
               this.scoreboardResults.RemoveAt(i);
               this.scoreboardTimes.RemoveAt(i);
               i--;
            }
         }
      }

      /// <summary>
      /// Starts true, so a score with no cached listing for this player counts as worthy. Every
      /// cached page for the same scoreboard that lists the player must show a strictly lower
      /// value: with 120 listed, 100 or 120 is rejected and 121 passes.
      /// </summary>
      private bool IsScoreWorthy(IScore score)
      {
         bool isWorthy = true;
         for (int i = 0; isWorthy && i < this.scoreboardResults.Count; i++)
         {
            IScoreboardGetResult scoreboardGetResult = this.scoreboardResults[i];
            if (scoreboardGetResult.ScoreboardId == score.ScoreboardId)
            {
               for (int j = 0; j < scoreboardGetResult.Scores.Count; j++)
               {
                  if (scoreboardGetResult.Scores[j].PlayerProfile.PlayerId == score.PlayerProfile.PlayerId)
                  {
                     isWorthy = score.Value > scoreboardGetResult.Scores[j].Value;
                     break;
                  }
               }
            }
         }
         return isWorthy;
      }
   }
}
