/*
 * Wraps one leaderboard network message as a single Google Play Games request and turns the
 * platform's reply into a score-list message for the owning AndroidLeaderboard. HandleMessage
 * starts the work: an AddScore message reports one score and a QueryScores message loads a page of
 * entries. Each platform callback builds the result through the message factory, passes it to the
 * parent with OnMessageRecieved, then calls RemoveMessage. CleanupNativeResources shares the
 * completion flag and the parent reference with those callbacks: it sends an Error result if none
 * was sent yet, then detaches the parent so late callbacks are dropped.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Stats;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace Dramelix.PlatformSpecific.Network
{
   internal class AndroidLeaderboardRequest
   {
      private readonly INetworkMessageFactory networkMessageFactory;
      /// <summary>
      /// Nulled by CleanupNativeResources; both platform callbacks treat null as the signal to
      /// return without delivering anything.
      /// </summary>
      private AndroidLeaderboard parentLeaderboard;
      /// <summary>
      /// Set just before a result is handed to the parent; CleanupNativeResources checks it so it
      /// doesn't send a second, Error result.
      /// </summary>
      private bool hasCompleted;


      public AndroidLeaderboardRequest(AndroidLeaderboard parentLeaderboard, NetworkMessage message, INetworkMessageFactory networkMessageFactory)
      {
         this.parentLeaderboard = parentLeaderboard;
         this.NetworkMessage = message;
         this.networkMessageFactory = networkMessageFactory;
         // Every request built here is blocking, and the private setter keeps outside code from
         // changing that.
         this.IsBlockingMessage = true;
      }


      public bool IsBlockingMessage { get; private set; }
      public NetworkMessage NetworkMessage { get; private set; }


      /// <summary>
      /// A request still waiting on the platform gets a reply here: an empty score list marked
      /// Error, so the parent isn't left waiting for an answer that will now be ignored.
      /// </summary>
      public void CleanupNativeResources()
      {
         if (!this.hasCompleted)
         {
            this.hasCompleted = true;

            if (this.NetworkMessage is QueryScoresNetworkMessage)
            {
               QueryScoresNetworkMessage message = (QueryScoresNetworkMessage)this.NetworkMessage;
               var entries = new List<NetworkScoreNetworkMessage>();
               var networkMessage = this.networkMessageFactory.CreateNetworkScoreList(ScoreboardResultState.Error, entries, message.ScoreboardId, message.ScoreboardType);
               this.parentLeaderboard.OnMessageRecieved(networkMessage);
            }
            else if (this.NetworkMessage is NetworkScoreNetworkMessage)
            {
               var message = (NetworkScoreNetworkMessage)this.NetworkMessage;
               var entries = new List<NetworkScoreNetworkMessage>(0);
               // The query branch keeps the message's own scoreboard type, but an upload's Error
               // reply is reported as Global, the same type OnScoreUploaded uses.
               var networkMessage = this.networkMessageFactory.CreateNetworkScoreList(ScoreboardResultState.Error, entries, message.ScoreboardId, ScoreboardType.Global);
               this.parentLeaderboard.OnMessageRecieved(networkMessage);
            }
         }

         // The parent is dropped even when a result was already delivered, and the Play Games
         // callbacks ignore any result that arrives after this.
         this.parentLeaderboard = null;
      }


      /// <summary>
      /// Starts the platform call for the wrapped message. SubmitFeedback starts nothing, and any
      /// type other than AddScore, QueryScores or SubmitFeedback throws NotSupportedException
      /// naming that type.
      /// </summary>
      public void HandleMessage()
      {
         switch (this.NetworkMessage.MessageType)
         {
            case NetworkMessageType.AddScore:
               this.AddScoreInternal();
               break;

            case NetworkMessageType.QueryScores:
               this.QueryScoresInternal();
               break;

            case NetworkMessageType.SubmitFeedback:
               break;

            default:
               throw new NotSupportedException(this.NetworkMessage.MessageType.ToString());
         }
      }


      private void AddScoreInternal()
      {
         var message = this.NetworkMessage as NetworkScoreNetworkMessage;
         int[] passThroughData = { message.Character, (int)message.PlatformType };

         // The scoreboard id is mapped to its Google leaderboard key, and the result arrives later
         // in OnScoreUploaded.
         Social.ReportScore(message.Score, PlatformServices.GetGoogleKeyForLeaderboard(message.ScoreboardId), this.OnScoreUploaded);
      }


      private void QueryScoresInternal()
      {
         var message = this.NetworkMessage as QueryScoresNetworkMessage;

         // The default is public top scores. Friends changes only the collection to Social, and
         // Guild changes only the start to player-centered, so a Guild query loads public scores
         // around the player.
         LeaderboardStart playerCenteredSturt = LeaderboardStart.TopScores;
         LeaderboardCollection dataSetSource = LeaderboardCollection.Public;

         switch (message.ScoreboardType)
         {
            case ScoreboardType.Friends:
               dataSetSource = LeaderboardCollection.Social;
               break;

            case ScoreboardType.Guild:
               playerCenteredSturt = LeaderboardStart.PlayerCentered;
               break;
         }

         var leaderBoardId = PlatformServices.GetGoogleKeyForLeaderboard(message.ScoreboardId);
         // Requests 8 all-time rows; the lambda captures the scoreboard id so the callback can tag
         // each entry with it.
         GooglePlayGames.PlayGamesPlatform.Instance.LoadScores(leaderBoardId, playerCenteredSturt, 8, dataSetSource, GooglePlayGames.BasicApi.LeaderboardTimeSpan.AllTime, (data) =>
         {
            this.OnLeaderboardEntries(data, message.ScoreboardId);
         });
      }


      void OnLeaderboardEntries(GooglePlayGames.BasicApi.LeaderboardScoreData data, ScoreboardId scoreboardId)
      {
         if (this.parentLeaderboard == null)
         {
            // Player has left the game
            return;
         }

         var message = this.NetworkMessage as QueryScoresNetworkMessage;
         // The initial capacity is only a size hint, and it is zero when the platform flags the
         // data as invalid.
         var entries = new List<NetworkScoreNetworkMessage>(data.Valid ? data.Scores.Length : 0);
         ScoreboardResultState scoreboardResult = ScoreboardResultState.Success;

         var currentPlayerRank = -1;
         int[] passThroughData = new int[2];

         for (int i = 0; i < data.Scores.Length; ++i)
         {

            UnityEngine.SocialPlatforms.IScore entry = data.Scores[i];

            // Each platform score becomes an entry keyed by the platform user id, keeping the
            // platform's rank and narrowing the value to int.
            var networkScoreNetworkMessage = new NetworkScoreNetworkMessage(new PlayerId(PlayerType.ANDROID_USER, entry.userID),
               0,
               PlatformServicesType.GooglePlayGames,
               scoreboardId,
               entry.rank,
               (int)entry.value);

            entries.Add(networkScoreNetworkMessage);
         }


         // Trims the list to PageSize. If the player's rank is at or past PageSize, leading rows
         // are dropped first to bring it inside the page, capped so PageSize rows remain: rank 10,
         // PageSize 8 and 12 rows gives min(3, 4) = 3 removed, leaving 9. Rows past PageSize are
         // then cut from the end, leaving 8.
         if (entries.Count > message.PageSize)
         {
            if (currentPlayerRank >= message.PageSize)
            {
               int countToRemove = currentPlayerRank - message.PageSize + 1;
               countToRemove = Math.Min(countToRemove, entries.Count - message.PageSize);
               entries.RemoveRange(0, countToRemove);
            }

            if (entries.Count > message.PageSize)
            {
               entries.RemoveRange(message.PageSize, entries.Count - message.PageSize);
            }
         }

         // Marked complete before the parent sees the result, so a cleanup run while the parent
         // handles it sends no second reply.
         this.hasCompleted = true;
         var networkMessage = this.networkMessageFactory.CreateNetworkScoreList(scoreboardResult, entries, message.ScoreboardId, message.ScoreboardType);
         this.parentLeaderboard.OnMessageRecieved(networkMessage);
         this.parentLeaderboard.RemoveMessage(this);
      }


      /// <summary>
      /// Callback for Social.ReportScore: replies with an empty Global score list whose state is
      /// Error when the upload failed and Success otherwise.
      /// </summary>
      private void OnScoreUploaded(bool success)
      {
         if (this.parentLeaderboard == null)
         {
            // Player has left the game
            return;
         }

         var message = this.NetworkMessage as NetworkScoreNetworkMessage;
         var entries = new List<NetworkScoreNetworkMessage>(0);
         var scoreboardResult = ScoreboardResultState.Success;

         if (!success || message == null)
         {
            scoreboardResult = ScoreboardResultState.Error;
         }

         this.hasCompleted = true;
         var networkMessage = this.networkMessageFactory.CreateNetworkScoreList(scoreboardResult, entries, message.ScoreboardId, ScoreboardType.Global);
         this.parentLeaderboard.OnMessageRecieved(networkMessage);
         this.parentLeaderboard.RemoveMessage(this);
      }
   }
}
