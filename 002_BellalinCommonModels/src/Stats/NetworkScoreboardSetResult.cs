/*
 * Submits one score to a scoreboard and waits for the server's personal-best reply. The
 * constructor subscribes to the transport, then sends a score add built from the score's player,
 * character, platform, rank and value. A NetworkScoreList for this scoreboard with type
 * PersonalBest settles the result, after which the handler unsubscribes.
 */
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Players.Profiles;

namespace Bellalin.Common.Models.Stats
{
    public class NetworkScoreboardSetResult : IScoreboardSetResult
    {
        readonly INetworkMessageFactory networkMessageFactory;

        INetworkTransport networkTransport;

        public NetworkScoreboardSetResult(ScoreboardId scoreboardId, IScore score, INetworkMessageFactory networkMessageFactory, INetworkTransport networkTransport)
        {
            ScoreboardResultState = ScoreboardResultState.Pending;

            this.ScoreboardId = scoreboardId;
            Score = score;
            this.networkMessageFactory = networkMessageFactory;
            this.networkTransport = networkTransport;
            
            this.networkTransport.MessageReceived += OnMessageReceived;
            NetworkMessage message = this.networkMessageFactory.CreateNetworkScoreAdd(score.PlayerProfile.PlayerId, score.CharacterIndex, score.PlatformType, scoreboardId, score.Rank, score.Value);
            this.networkTransport.SendServiceMessage(message);
        }
        
        public ScoreboardResultState ScoreboardResultState { get; private set; }
        
        public ScoreboardId ScoreboardId { get; private set; }
        
        /// <summary>
        /// Set only when the reply holds exactly one entry and it belongs to the submitting player.
        /// Any other matching reply settles the result with this left false.
        /// </summary>
        public bool IsNewHighScore { get; private set; }
        
        public IScore Score { get; private set; }

        public void Dispose()
        {
            this.CleanUpManagedResources();
        }

        /// <summary>
        /// Leaves ScoreboardResultState as it is, so a result disposed before its reply keeps
        /// reporting Pending.
        /// </summary>
        void CleanUpManagedResources()
        {
            if (this.networkTransport != null)
            {
                this.networkTransport.MessageReceived -= OnMessageReceived;
                this.networkTransport = null;
                //Unlike the other one, we do not want to say Error if nothing ever came back.
            }
        }

        void OnMessageReceived(object sender, NetworkMessageEventArgs args)
        {
            HandleMessage(args.Message);
        }

        void HandleMessage(NetworkMessage networkMessage)
        {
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
            // Replies for other scoreboards or other types are skipped without ending the wait.
            if (message.ScoreboardId == ScoreboardId && message.ScoreboardType == ScoreboardType.PersonalBest)
            {
                if (message.Scores.Count == 1)
                {
                    NetworkScoreNetworkMessage score = message.Scores[0];
                    if (score.Player == Score.PlayerProfile.PlayerId)
                    {
                        // The server's rank, character, score and platform replace the submitted
                        // values, while the local profile object is kept.
                        Score = new Score(ScoreboardId, null, score.Rank, score.Character, score.Score, score.PlatformType, Score.PlayerProfile);
                        IsNewHighScore = true;
                    }
                }

                ScoreboardResultState = message.ScoreboardResultState;
                CleanUpManagedResources();
            }
        }
    }
}
