/*
 * Declares the game events an implementation receives to feed analytics and platform achievements,
 * from board clears and match results to puzzle, rank and quest completions, upgrades, and choices
 * about lives, ads and purchases; most calls name the player they concern.
 */
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Achievements
{
	/// <summary>
	/// Receives the game events that analytics and platform achievements track.
	/// </summary>
	public interface IEventTracker
	{
		void SetPrimaryUser(PlayerId playerId);
		void BoardEmptied(PlayerId playerId, ModeType modeType);
		void MultiplayerMatchEnd(PlayerId playerId, bool isWinner, ModeType modeType, int modifiers, int onlinePlayerCount, int nightmareBotCount);
		void PracticePuzzleCompleted(PlayerId playerId, int levelId, int moves, int difficulty, float timeInSeconds);
		void RankCompleted(PlayerId playerId, int completedRank);
		void QuestCompleted(PlayerId playerId, int completedQuestCount, int totalQuests, int completedLevelCount, int completedWorldsCount);
		/// <summary>
		/// Carries the puzzle's own result and then the player's story totals, the same four totals
		/// QuestCompleted takes.
		/// </summary>
		void StoryPuzzleCompleted(PlayerId playerId, int levelId, int moves, float timeInSeconds, int completedQuestCount, int totalQuests, int completedLevelCount, int completedWorldsCount);
		/// <summary>
		/// Gives the SKU before and after the upgrade as plain ints, with the reason from
		/// TrialExpired.
		/// </summary>
		void SkuUpgraded(PlayerId playerId, int oldSku, int newSku, TrialExpired.UpsellReason upsellReason);
		void FriendsKeyGenerated();
		void FriendsKeyCopied();
		void OnResetUsed(PlayerId playerId, int levelId);
		void OnPlayerOutOfLives(PlayerId playerId, int levelId);
		void OnPlayerGivenLives(PlayerId playerId, int levelId);
		void OnPlayerPurchasedLives(PlayerId playerId, int levelId);
		void OnPlayerWatchedAd(PlayerId playerId, int levelId);
		void OnPlayerCanceledPurchase(PlayerId playerId, int levelId);
	}
}
