/*
 * Queues leaderboard network messages for one scoreboard and starts them around blocking requests.
 * Each message becomes an AndroidLeaderboardRequest kept in the pending list until it is removed.
 * The started set records which requests have been given to HandleMessage, so none starts twice.
 * Replies arrive through OnMessageRecieved and are raised as MessageReceived.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Stats;

namespace Dramelix.PlatformSpecific.Network
{
	internal class AndroidLeaderboard
	{
		public AndroidLeaderboard(ScoreboardId scoreboardId, INetworkMessageFactory networkMessageFactory)
		{
			this.pendingLeaderboardMessages = new List<AndroidLeaderboardRequest>();
			this.networkMessageFactory = networkMessageFactory;
			this.ScoreboardId = scoreboardId;
		}

		public event System.EventHandler<NetworkMessageEventArgs> MessageReceived;

		public ScoreboardId ScoreboardId { get; private set; }

		public void CleanupNativeResources()
		{
			this.ClearMessagesForLeaderboard();
		}

		public void EnqueueMessage(NetworkMessage message)
		{
			AndroidLeaderboardRequest androidLeaderboardRequest = new AndroidLeaderboardRequest(this, message, this.networkMessageFactory);
			// Only the head of the queue is checked. If the head is a blocking request, the new
			// one waits; otherwise it starts at once. For example, a queue holding blocking A,
			// then enqueuing B, gives [A, B] with only A started.
			bool headIsBlocking = this.pendingLeaderboardMessages.Count > 0 && this.pendingLeaderboardMessages[0].IsBlockingMessage;
			this.pendingLeaderboardMessages.Add(androidLeaderboardRequest);
			if (!headIsBlocking)
			{
				this.startedLeaderboardMessages.Add(androidLeaderboardRequest);
				androidLeaderboardRequest.HandleMessage();
			}
		}

		public void RemoveMessage(AndroidLeaderboardRequest leaderboardRequest)
		{
			this.pendingLeaderboardMessages.Remove(leaderboardRequest);
			this.startedLeaderboardMessages.Remove(leaderboardRequest);
			if (leaderboardRequest.IsBlockingMessage)
			{
				// Removing a blocking request handles queued requests that have not started yet,
				// up to and including the next blocking request.
				foreach (AndroidLeaderboardRequest androidLeaderboardRequest in this.pendingLeaderboardMessages)
				{
					// HashSet.Add returns false for requests already started, so they are not
					// handled again. Continuing the example, removing A from [A, B, C] starts both
					// B and C when neither is blocking.
					if (this.startedLeaderboardMessages.Add(androidLeaderboardRequest))
					{
						androidLeaderboardRequest.HandleMessage();
					}
					if (androidLeaderboardRequest.IsBlockingMessage)
					{
						break;
					}
				}
			}
		}

		public void OnMessageRecieved(NetworkMessage message)
		{
			// The handler is copied to a local first, so an unsubscribe between the check and the
			// call cannot make it null.
			EventHandler<NetworkMessageEventArgs> messageReceived = this.MessageReceived;
			if (messageReceived != null)
			{
				messageReceived(this, new NetworkMessageEventArgs(message));
			}
		}

		private void ClearMessagesForLeaderboard()
		{
			// Every request, whether started or waiting, is in the pending list, so this reaches
			// all of them before both collections are emptied.
			for (int i = 0; i < this.pendingLeaderboardMessages.Count; i++)
			{
				this.pendingLeaderboardMessages[i].CleanupNativeResources();
			}
			this.pendingLeaderboardMessages.Clear();
			this.startedLeaderboardMessages.Clear();
		}

		private readonly List<AndroidLeaderboardRequest> pendingLeaderboardMessages;

		private readonly HashSet<AndroidLeaderboardRequest> startedLeaderboardMessages = new HashSet<AndroidLeaderboardRequest>();

		private readonly INetworkMessageFactory networkMessageFactory;
	}
}
