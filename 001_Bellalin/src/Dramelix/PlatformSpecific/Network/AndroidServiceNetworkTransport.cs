/*
 * Sits in front of another INetworkTransport and intercepts leaderboard traffic. Score uploads and
 * queries sent as service messages go to an AndroidLeaderboardManager, a few types are dropped,
 * and everything else passes through to the wrapped transport. Direct sends are checked first, and
 * types that must be broadcast or aren't supported are rejected. Score-list results come back
 * through the manager's MessageReceived event and are re-raised as this transport's own event.
 * Dispose releases the manager and the wrapped transport, while the finalizer repeats only the
 * native part.
 */
using System;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Sessions;

namespace Dramelix.PlatformSpecific.Network
{
   internal class AndroidServiceNetworkTransport : IDisposable, INetworkTransport
   {
      public static readonly string StatusString = "status";
      public static readonly string ConnectString = "connect";
      public static readonly string ConnectLobbyFormatString = "+connect_lobby {0}";
      private static readonly int MaxResultCount = 20;

      private readonly INetworkMessageFactory networkMessageFactory;
      private AndroidLeaderboardManager leaderboardManager;

      private INetworkTransport actualTransport;

      private SessionId currentSessionId;
      private Bellalin.Common.Models.Settings.NetworkSessionSettings networkSessionSettings;

      private bool inCallback;
      private bool detachCallbacksOnUpdate;
      private int averageRank;
      private int queryScope;

      public AndroidServiceNetworkTransport(INetworkMessageFactory networkMessageFactory, INetworkTransport actualTransport)
      {
         this.networkMessageFactory = networkMessageFactory;
         this.actualTransport = actualTransport;
         this.currentSessionId = SessionId.Empty;
         // Subscribed here and unsubscribed in CleanUpManagedResources, so the manager holds a
         // reference back to this transport until disposal.
         this.leaderboardManager = new AndroidLeaderboardManager(networkMessageFactory);
         this.leaderboardManager.MessageReceived += this.OnLeaderboardMessageReceived;
      }

      /// <summary>
      /// Finalizer path: runs only the native cleanup, and doesn't run after Dispose because
      /// Dispose suppresses finalization.
      /// </summary>
      ~AndroidServiceNetworkTransport()
      {
         this.CleanUpNativeResources();
      }


      public event EventHandler<NetworkMessageEventArgs> MessageReceived;


      protected PlayerId ServicePlayerId
      {
         get
         {
            // Built from the current session id, which starts as SessionId.Empty, with 0 as the
            // last argument.
            return new PlayerId(PlayerType.Service, (ulong)this.currentSessionId, 0);
         }
      }


      /// <summary>
      /// Score uploads and queries go to the leaderboard manager. A NetworkScoreList is a reply
      /// rather than a request and is dropped, as is feedback. Any other type is sent by the
      /// wrapped transport.
      /// </summary>
      public void SendServiceMessage(NetworkMessage message)
      {
         switch (message.MessageType)
         {
            case NetworkMessageType.AddScore:
               this.AddScore(message as NetworkScoreNetworkMessage);
               break;

            case NetworkMessageType.QueryScores:
               this.QueryScores(message as QueryScoresNetworkMessage);
               break;

            case NetworkMessageType.NetworkScoreList:
               break;

            case NetworkMessageType.SubmitFeedback:
               // Feedback app isn't supported on Android yet
               break;

            default:
               this.actualTransport.SendServiceMessage(message);
               break;
         }
      }


      public void SendDirectMessage(NetworkMessage message, PlayerId playerId)
      {
         // Game-state and score messages must go to everyone, so a direct send of one throws
         // ArgumentException for the message parameter. Controller, setup, query and score-list
         // types throw NotSupportedException, and all other types go to the wrapped transport.
         switch (message.MessageType)
         {
            case NetworkMessageType.AddScore:
            case NetworkMessageType.AttachResult:
            case NetworkMessageType.BlockResult:
            case NetworkMessageType.BombAccept:
            case NetworkMessageType.Checkpoint:
            case NetworkMessageType.GameObjective:
            case NetworkMessageType.GemResult:
            case NetworkMessageType.GoalResult:
            case NetworkMessageType.InitialBoard:
            case NetworkMessageType.PlayerAssign:
            case NetworkMessageType.QueueBomb:
            case NetworkMessageType.QueryScores:
            case NetworkMessageType.RegularResult:
            case NetworkMessageType.ScoreboardStart:
            case NetworkMessageType.SpawnMatch:
            case NetworkMessageType.SubmitFeedback:
            case NetworkMessageType.SwapRequest:
            case NetworkMessageType.SwapResult:
            case NetworkMessageType.TilesCleared:
            case NetworkMessageType.Update:
               throw new ArgumentException("Network messages should be broadcast", "message");

            case NetworkMessageType.ControllerActive:
            case NetworkMessageType.ControllerActiveRequest:
            case NetworkMessageType.ControllerFocusRequest:
            case NetworkMessageType.ControllerFocusResult:
            case NetworkMessageType.GameReady:
            case NetworkMessageType.LevelInit:
            case NetworkMessageType.PlayerInit:
            case NetworkMessageType.QueryScoreboards:
            case NetworkMessageType.QuerySessions:
            case NetworkMessageType.NetworkScoreList:
               throw new NotSupportedException(message.MessageType.ToString());

            default:
               this.actualTransport.SendDirectMessage(message, playerId);
               break;
         }
      }

      public void Update(float elapsedTime)
      {
         // The wrapped transport is pumped first, and a pending detach request is handled after
         // it.
         this.actualTransport.Update(elapsedTime);

         if (this.detachCallbacksOnUpdate)
         {
            this.DetachCallbacks();
         }
      }


      /// <summary>
      /// Managed cleanup runs first, then native cleanup, then finalization is suppressed so the
      /// finalizer doesn't run the native step again.
      /// </summary>
      public void Dispose()
      {
         this.CleanUpManagedResources();
         this.CleanUpNativeResources();

         GC.SuppressFinalize(this);
      }


      private void CleanUpNativeResources()
      {
         if (this.leaderboardManager != null)
         {
            this.leaderboardManager.CleanupNativeResources();
         }
      }

      private void DetachCallbacks()
      {
         this.detachCallbacksOnUpdate = false;
      }

      private void CleanUpManagedResources()
      {
         if (this.actualTransport != null)
         {
            // Only the reference is dropped; the wrapped transport itself isn't disposed here.
            this.actualTransport = null;
         }

         if (this.leaderboardManager != null)
         {
            // Unsubscribes before the manager is released so its later events no longer reach this
            // transport.
            this.leaderboardManager.MessageReceived -= this.OnLeaderboardMessageReceived;
            this.leaderboardManager.CleanUpManagedResources();
            this.leaderboardManager = null;
         }
      }


      private void AddScore(NetworkScoreNetworkMessage message)
      {
         this.leaderboardManager.AddScore(message);
      }

      private void QueryScores(QueryScoresNetworkMessage message)
      {
         this.leaderboardManager.QueryScores(message);
      }


      /// <summary>
      /// Only NetworkScoreList messages are expected, and any other type throws before anything is
      /// raised. The sender argument is passed on unchanged rather than replaced with this
      /// transport.
      /// </summary>
      private void OnLeaderboardMessageReceived(object sender, NetworkMessageEventArgs args)
      {
         switch (args.Message.MessageType)
         {
            case NetworkMessageType.NetworkScoreList:
               break;

            default:
               throw new NotSupportedException(args.Message.MessageType.ToString());
         }

         if (this.MessageReceived != null)
         {
            this.MessageReceived(sender, args);
         }
      }
   }
}
