/*
 * Fetches one page of scoreboard entries over the network and fills itself in when the matching
 * reply arrives. The constructor subscribes to the transport and sends the query at once. The
 * result stays Pending until a score list with the same scoreboard id and type comes back; it then
 * copies the entries in, takes its state from the message and unsubscribes. Dispose unsubscribes
 * early and turns a still-pending result into Error, and TryCancel asks the server to drop the
 * query.
 */
using System.Collections.Generic;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;

namespace Bellalin.Common.Models.Stats
{
    public class NetworkScoreboardResult : IScoreboardGetResult
    {
        readonly INetworkMessageFactory networkMessageFactory;
        readonly IPlayerProfileFactory playerProfileFactory;

        INetworkTransport networkTransport;
        int pageSize;
        /// <summary>
        /// Ensures TryCancel sends at most one cancel message.
        /// </summary>
        bool cancelAttempted;

        public NetworkScoreboardResult(IPlayerProfile profile, int pageOffset, int pageSize, ScoreboardId scoreboardId, ScoreboardType scoreboardType, INetworkMessageFactory networkMessageFactory, INetworkTransport networkTransport, IPlayerProfileFactory playerProfileFactory)
        {
            Offset = pageOffset;
            ScoreboardResultState = ScoreboardResultState.Pending;

            ScoreboardId = scoreboardId;
            ScoreboardType = scoreboardType;
            Scores = new List<IScore>();

            this.networkMessageFactory = networkMessageFactory;
            this.networkTransport = networkTransport;
            // Subscribing before sending means a reply raised during or right after
            // SendServiceMessage still reaches the handler.
            this.networkTransport.MessageReceived += OnMessageReceived;
            this.playerProfileFactory = playerProfileFactory;

            PlayerId = profile.PlayerId;
            this.pageSize = pageSize;
            NetworkMessage message = this.networkMessageFactory.CreateNetworkQueryScores(PlayerId, scoreboardId, scoreboardType, pageOffset, pageSize);
            this.networkTransport.SendServiceMessage(message);
        }

        /// <summary>
        /// Starts as the requested page offset and is replaced by the lowest rank in the reply.
        /// </summary>
        public int Offset { get; private set; }
        
        public ScoreboardResultState ScoreboardResultState { get; private set; }

        public ScoreboardId ScoreboardId { get; private set; }

        public ScoreboardType ScoreboardType { get; private set; }

        public PlayerId PlayerId { get; private set; }

        public List<IScore> Scores { get; private set; }

        public void Dispose()
        {
            this.CleanUpManagedResources();
        }

        /// <summary>
        /// Does nothing once the result has left Pending or the transport has been released, and
        /// never sends a second cancel. The cancel carries the same query parameters, and Offset is
        /// still the requested one while the result is pending.
        /// </summary>
        public void TryCancel()
        {
            if (ScoreboardResultState == ScoreboardResultState.Pending && networkTransport != null && !cancelAttempted)
            {
                cancelAttempted = true;
                NetworkMessage message = this.networkMessageFactory.CreateNetworkQueryScoresCancel(PlayerId, ScoreboardId, ScoreboardType, Offset, pageSize);
                networkTransport.SendServiceMessage(message);
            }
        }

        /// <summary>
        /// The null check makes a second call do nothing, so Dispose after a completed reply
        /// changes no state.
        /// </summary>
        void CleanUpManagedResources()
        {
            if (this.networkTransport != null)
            {
                this.networkTransport.MessageReceived -= OnMessageReceived;
                this.networkTransport = null;
                if (this.ScoreboardResultState == ScoreboardResultState.Pending)
                {
                    this.ScoreboardResultState = ScoreboardResultState.Error;
                }
            }
        }

        void OnMessageReceived(object sender, NetworkMessageEventArgs args)
        {
            HandleMessage(args.Message);
        }

        void HandleMessage(NetworkMessage networkMessage)
        {
            // Replies that arrive after the result settles are ignored, and other message types
            // pass through untouched.
            if (ScoreboardResultState == ScoreboardResultState.Pending)
            {
                switch (networkMessage.MessageType)
                {
                    case NetworkMessageType.NetworkScoreList:
                        NetworkScoreListNetworkMessage scoreListMessage = networkMessage as NetworkScoreListNetworkMessage;
                        OnScoreListMessage(scoreListMessage);
                        break;
                }
            }
        }

        void OnScoreListMessage(NetworkScoreListNetworkMessage message)
        {
            // Replies for other scoreboards or types share the transport; they are skipped without
            // ending the wait.
            if (message.ScoreboardId == ScoreboardId && message.ScoreboardType == ScoreboardType)
            {
                // Offset becomes the smallest rank seen. For example, ranks 11, 12, 13 give 11,
                // and an empty list leaves int.MaxValue, which is reset to 0.
                int lowestRank = int.MaxValue;
                for (int counter = 0; counter < message.Scores.Count; counter++)
                {
                    NetworkScoreNetworkMessage networkScore = message.Scores[counter];
                    if (networkScore.Rank < lowestRank)
                    {
                        lowestRank = networkScore.Rank;
                    }

                    IPlayerProfile ratedPlayer = playerProfileFactory.CreateNetworkProfile(networkScore.Player);
                    Score score = new Score(ScoreboardId, null, networkScore.Rank, networkScore.Character, networkScore.Score, networkScore.PlatformType, ratedPlayer);
                    Scores.Add(score);
                }
                
                if (lowestRank == int.MaxValue)
                {
                    lowestRank = 0;
                }
                Offset = lowestRank;

                // The final state comes from the server's message, so an empty page settles as
                // whatever that message reports.
                ScoreboardResultState = message.ScoreboardResultState;
                CleanUpManagedResources();
            }
        }
    }
}
