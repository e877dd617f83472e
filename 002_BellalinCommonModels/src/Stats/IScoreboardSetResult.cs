using System;

namespace Bellalin.Common.Models.Stats
{
	/// <summary>
	/// A score being submitted to a leaderboard.
	/// </summary>
	public interface IScoreboardSetResult : IDisposable
	{
		ScoreboardResultState ScoreboardResultState { get; }
		ScoreboardId ScoreboardId { get; }
		bool IsNewHighScore { get; }
		IScore Score { get; }
	}
}
