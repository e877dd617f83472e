/*
 * Exposes a leaderboard panel's state: the selected scoreboard out of how many, the selected type
 * and mode, the fetched scores with their result state, the selected score and viewport offset. It
 * also offers actions to fetch scores and open the selected profile.
 */
using System.Collections.Generic;

using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Stats
{
	/// <summary>
	/// A leaderboard panel: the selected board and scope, the page of scores and the selection.
	/// </summary>
	public interface IScoreboard
	{
		IController Controller { get; }
		IPlayerProfile Profile { get; }
		StringId CurrentMode { get; set; }
		StringId ModifierName { get; set; }
		StringId ScoreValue { get; }
		ScoreboardType SelectedScoreboardType { get; }
		ScoreboardId SelectedScoreboardId { get; }
		int SelectedScoreboardIndex { get; }
		int NumberOfScoreboards { get; }
		bool SupportsLeaderboard { get; }
		List<IScore> Scores { get; }
		ScoreboardResultState State { get; }
		int SelectedScoreIndex { get; set; }
		int ViewportOffset { get; }
		bool ShouldCondense { get; set; }
		bool SelectedFromLeft { set; }

		void FetchScores();
		void OpenSelectedProfile();
	}
}
