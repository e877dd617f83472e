/*
 * Android event tracker that forwards only progress events to Google Play Games achievements and
 * ignores every other event. Quest, rank and story-puzzle completions become SetStepsAtLeast calls
 * on incremental achievements, with keys from PlatformServices.GetGoogleKeyForAchievement. The
 * result callbacks are empty, so the success flag is not used.
 */
using System;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Achievements;
using Bellalin.Common.Models.Games.Modes;
using static Bellalin.Common.Models.Games.States.TrialExpired;
using Bellalin.Common.Models.Players;

namespace Dramelix.PlatformSpecific.Achievements
{
	internal class AndroidEventTracker : IEventTracker, ISteamEventTracker
	{
		public void BoardEmptied(PlayerId playerId, ModeType modeType)
		{
		}

		public void FriendsKeyCopied()
		{
		}

		public void FriendsKeyGenerated()
		{
		}

		public void MultiplayerMatchEnd(PlayerId playerId, bool isWinner, ModeType modeType, int modifiers, int onlinePlayerCount, int nightmareBotCount)
		{
		}

		public void PracticePuzzleCompleted(PlayerId playerId, int levelId, int moves, int difficulty, float timeInSeconds)
		{
		}

		public void QuestCompleted(PlayerId playerId, int completedQuestCount, int totalQuests, int completedLevelCount, int completedWorldsCount)
		{
			// SetStepsAtLeast does not lower stored progress, so reporting an older, smaller count
			// leaves an achievement unchanged.
			GooglePlayGames.PlayGamesPlatform.Instance.SetStepsAtLeast(PlatformServices.GetGoogleKeyForAchievement(AchievementId.CompleteQuestCountTracker), completedQuestCount, new Action<bool>(delegate (bool success)
			{
			}));
		}

		public void RankCompleted(PlayerId playerId, int completedRank)
		{
			GooglePlayGames.PlayGamesPlatform.Instance.SetStepsAtLeast(PlatformServices.GetGoogleKeyForAchievement(AchievementId.CompleteRankTracker), completedRank, new Action<bool>(delegate (bool success)
			{
			}));
		}

		public void SetPrimaryUser(PlayerId playerId)
		{
		}

		public void SkuUpgraded(PlayerId playerId, int oldSku, int newSku, UpsellReason upsellReason)
		{
		}

		/// <summary>
		/// levelId holds the act in the hundreds and a zero-based level in the remainder. For
		/// example, 305 is act 3, level 6. Acts outside 1 to 12 or levels outside 1 to 30, such as
		/// 1300 or 230, report nothing.
		/// </summary>
		public void StoryPuzzleCompleted(PlayerId playerId, int levelId, int moves, float timeInSeconds, int completedQuestCount, int totalQuests, int completedLevelCount, int completedWorldsCount)
		{
			int act = levelId / 100;
			int level = levelId % 100 + 1;
			if (!(act < 1 || act > 12 || level < 1 || level > 30))
			{
				// Replaces the caller's value with a cumulative count of 30-level acts: for 305
				// this is 2 × 30 + 6 = 66.
				completedLevelCount = (act - 1) * 30 + level;
				// All twelve achievements receive the same cumulative count, from act 12 down to
				// act 1. These are Act1Complete to Act11Complete, plus CompleteStoryModeTracker
				// for act 12.
				for (int i = 12; i >= 1; i--)
				{
					AchievementId idToUse = AchievementId.CompleteStoryModeTracker;
					switch (i)
					{
						case 1:
							idToUse = AchievementId.Act1Complete;
							break;
						case 2:
							idToUse = AchievementId.Act2Complete;
							break;
						case 3:
							idToUse = AchievementId.Act3Complete;
							break;
						case 4:
							idToUse = AchievementId.Act4Complete;
							break;
						case 5:
							idToUse = AchievementId.Act5Complete;
							break;
						case 6:
							idToUse = AchievementId.Act6Complete;
							break;
						case 7:
							idToUse = AchievementId.Act7Complete;
							break;
						case 8:
							idToUse = AchievementId.Act8Complete;
							break;
						case 9:
							idToUse = AchievementId.Act9Complete;
							break;
						case 10:
							idToUse = AchievementId.Act10Complete;
							break;
						case 11:
							idToUse = AchievementId.Act11Complete;
							break;
						case 12:
							idToUse = AchievementId.CompleteStoryModeTracker;
							break;
					}
					GooglePlayGames.PlayGamesPlatform.Instance.SetStepsAtLeast(PlatformServices.GetGoogleKeyForAchievement(idToUse), completedLevelCount, new Action<bool>(delegate (bool success)
					{
					}));
				}
			}
		}

		public void OnPlayerCanceledPurchase(PlayerId playerId, int levelId)
		{
		}

		public void OnPlayerGivenLives(PlayerId playerId, int levelId)
		{
		}

		public void OnPlayerOutOfLives(PlayerId playerId, int levelId)
		{
		}

		public void OnPlayerPurchasedLives(PlayerId playerId, int levelId)
		{
		}

		public void OnPlayerWatchedAd(PlayerId playerId, int levelId)
		{
		}

		public void OnResetUsed(PlayerId playerId, int levelId)
		{
		}
		public void AchievementComplete(Bellalin.Common.Models.Players.PlayerId playerId, Bellalin.Common.Models.Achievements.AchievementId achievementId)
		{
		}
		public void Update(float elapsedTime)
		{
		}
	}
}
