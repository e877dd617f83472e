/*
 * Routes score submissions and score queries to one AndroidLeaderboard per scoreboard, creating
 * each leaderboard on first use. Replies from every leaderboard are relayed through this manager's
 * own MessageReceived event, with the leaderboard as sender.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Stats;

namespace Dramelix.PlatformSpecific.Network
{
	internal class AndroidLeaderboardManager
	{
		public AndroidLeaderboardManager(INetworkMessageFactory networkMessageFactory)
		{
			this.networkMessageFactory = networkMessageFactory;
			this.leaderboards = new List<AndroidLeaderboard>();
		}

		public event System.EventHandler<NetworkMessageEventArgs> MessageReceived;

		/// <summary>
		/// Unsubscribes from each leaderboard before dropping them, so cleared leaderboards no
		/// longer raise this manager's event.
		/// </summary>
		public void CleanUpManagedResources()
		{
			this.leaderboards.ForEach(delegate (AndroidLeaderboard l)
			{
				l.MessageReceived -= new EventHandler<NetworkMessageEventArgs>(this.OnLeaderboardMessageReceived);
			});
			this.CleanupNativeResources();
		}

		/// <summary>
		/// Clears the list, so the next message for any scoreboard builds a fresh leaderboard with
		/// an empty queue.
		/// </summary>
		public void CleanupNativeResources()
		{
			this.leaderboards.ForEach(delegate (AndroidLeaderboard l)
			{
				l.CleanupNativeResources();
			});
			this.leaderboards.Clear();
		}

		public void AddScore(NetworkScoreNetworkMessage message)
		{
			this.SendMessageForLeaderboard(message.ScoreboardId, message);
		}

		public void QueryScores(QueryScoresNetworkMessage message)
		{
			this.SendMessageForLeaderboard(message.ScoreboardId, message);
		}

		private void SendMessageForLeaderboard(ScoreboardId scoreboardId, NetworkMessage message)
		{
			// Linear search that compares ScoreboardId with ==.
			AndroidLeaderboard androidLeaderboard = this.leaderboards.Find((AndroidLeaderboard l) => l.ScoreboardId == scoreboardId);
			if (androidLeaderboard == null)
			{
				androidLeaderboard = new AndroidLeaderboard(scoreboardId, this.networkMessageFactory);
				androidLeaderboard.MessageReceived += new EventHandler<NetworkMessageEventArgs>(this.OnLeaderboardMessageReceived);
				this.leaderboards.Add(androidLeaderboard);
			}
			androidLeaderboard.EnqueueMessage(message);
		}

		private void OnLeaderboardMessageReceived(object sender, NetworkMessageEventArgs args)
		{
			// Reads the event field directly; with no subscribers, the reply is dropped.
			if (this.MessageReceived != null)
			{
				this.MessageReceived(sender, args);
			}
		}

		private readonly INetworkMessageFactory networkMessageFactory;

		private readonly List<AndroidLeaderboard> leaderboards;
	}
}
