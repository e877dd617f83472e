/*
 * Fans every tracker event out to a list of trackers, so callers report to several trackers
 * through one object. Trackers are called in the order they were added, each with the same
 * arguments, and an empty list makes every call a no-op. Nothing is caught, so an exception from
 * one tracker ends the call before the trackers added after it.
 */
using System.Collections.Generic;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Achievements;
using Bellalin.Common.Models.Games.Modes;
using static Bellalin.Common.Models.Games.States.TrialExpired;
using Bellalin.Common.Models.Players;

namespace Dramelix.PlatformSpecific.Achievements
{
	internal class MultipleEventTracker : IEventTracker, ISteamEventTracker
	{
		public MultipleEventTracker()
		{
			this.eventTrackers = new List<ISteamEventTracker>();
		}

		/// <summary>
		/// Neither duplicates nor null are rejected. A tracker added twice receives each event
		/// twice, and a null entry throws on the next dispatch. Adding a tracker from inside a
		/// dispatched call makes the running foreach throw, because the list changes during
		/// enumeration.
		/// </summary>
		public void AddEventTracker(ISteamEventTracker eventTracker)
		{
			this.eventTrackers.Add(eventTracker);
		}

		public void SetPrimaryUser(PlayerId playerId)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.SetPrimaryUser(playerId);
			}
		}

		/// <summary>
		/// Forwarded unchanged even to trackers whose implementation is empty, such as the Android
		/// one.
		/// </summary>
		public void AchievementComplete(PlayerId playerId, AchievementId achievementId)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.AchievementComplete(playerId, achievementId);
			}
		}

		public void BoardEmptied(PlayerId playerId, ModeType modeType)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.BoardEmptied(playerId, modeType);
			}
		}

		public void MultiplayerMatchEnd(PlayerId playerId, bool isWinner, ModeType modeType, int modifiers, int onlinePlayerCount, int nightmareBotCount)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.MultiplayerMatchEnd(playerId, isWinner, modeType, modifiers, onlinePlayerCount, nightmareBotCount);
			}
		}

		public void PracticePuzzleCompleted(PlayerId playerId, int levelId, int moves, int difficulty, float timeInSeconds)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.PracticePuzzleCompleted(playerId, levelId, moves, difficulty, timeInSeconds);
			}
		}

		public void RankCompleted(PlayerId playerId, int completedRank)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.RankCompleted(playerId, completedRank);
			}
		}

		public void QuestCompleted(PlayerId playerId, int completedQuestCount, int totalQuests, int completedLevelCount, int completedWorldsCount)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.QuestCompleted(playerId, completedQuestCount, totalQuests, completedLevelCount, completedWorldsCount);
			}
		}

		/// <summary>
		/// Integers are passed by value. When the Android tracker recomputes completedLevelCount
		/// for itself, the trackers after it still receive the caller's value.
		/// </summary>
		public void StoryPuzzleCompleted(PlayerId playerId, int levelId, int moves, float timeInSeconds, int completedQuestCount, int totalQuests, int completedLevelCount, int completedWorldsCount)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.StoryPuzzleCompleted(playerId, levelId, moves, timeInSeconds, completedQuestCount, totalQuests, completedLevelCount, completedWorldsCount);
			}
		}

		public void SkuUpgraded(PlayerId playerId, int oldSku, int newSku, UpsellReason upsellReason)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.SkuUpgraded(playerId, oldSku, newSku, upsellReason);
			}
		}

		/// <summary>
		/// The friends-key events carry no player, so each tracker gets a bare notification.
		/// </summary>
		public void FriendsKeyGenerated()
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.FriendsKeyGenerated();
			}
		}

		public void FriendsKeyCopied()
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.FriendsKeyCopied();
			}
		}

		public void OnResetUsed(PlayerId playerId, int levelId)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.OnResetUsed(playerId, levelId);
			}
		}

		public void OnPlayerOutOfLives(PlayerId playerId, int levelId)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.OnPlayerOutOfLives(playerId, levelId);
			}
		}

		public void OnPlayerGivenLives(PlayerId playerId, int levelId)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.OnPlayerGivenLives(playerId, levelId);
			}
		}

		public void OnPlayerPurchasedLives(PlayerId playerId, int levelId)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.OnPlayerPurchasedLives(playerId, levelId);
			}
		}

		public void OnPlayerWatchedAd(PlayerId playerId, int levelId)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.OnPlayerWatchedAd(playerId, levelId);
			}
		}

		public void OnPlayerCanceledPurchase(PlayerId playerId, int levelId)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.OnPlayerCanceledPurchase(playerId, levelId);
			}
		}

		/// <summary>
		/// elapsedTime is passed through as given, so every tracker sees the same frame time.
		/// </summary>
		public void Update(float elapsedTime)
		{
			foreach (ISteamEventTracker steamEventTracker in this.eventTrackers)
			{
				steamEventTracker.Update(elapsedTime);
			}
		}

		/// <summary>
		/// The list holds trackers in registration order. Entries are only ever appended; none are
		/// removed.
		/// </summary>
		private readonly List<ISteamEventTracker> eventTrackers;
	}
}
