/*
 * Two implementations are shown: ChallengeMaker fills four slots from the bucket manager and
 * completes them as the profile's stats count up, while NullChallengeMaker has nothing active and
 * never saves. ChallengeMaker.Merge returns without doing anything unless the target is a
 * ChallengeMaker.
 */
using System;
using System.Collections.Generic;

using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Challenges
{
	/// <summary>
	/// A profile's challenges: the active ones, the completed ids and the experience they give.
	/// </summary>
	public interface IChallengeMaker
	{
		event EventHandler<ChallengeEventArgs> ChallengeCompleted;

		Challenge[] ActiveChallenges { get; }
		List<ChallengeAndMedalId> CompletedChallengeIds { get; }
		IEnumerable<Challenge> CompletedChallenges { get; }
		int NumberOfCompletedChallenges { get; }
		int TotalChallengeCount { get; }
		IProgress Progress { get; }
		bool HasChanges { get; set; }

		void Reset();
		void RecalculateActiveChallenges();
		/// <summary>
		/// Returns -1 when no unfinished active challenge switches on this aid for the level;
		/// otherwise it returns the largest value among those that do.
		/// </summary>
		int GetGameplayEnhancerValue(ChallengeGameplayEnhancerType enhancerType, ModeType modeType, int levelId, bool hasMadeMistake, bool isRubberBandingEnabled, ConfigurationModifierSettings configurationModifierSettings, IPlayer player, List<IPlayer> allPlayersInMatch);
	}
}
