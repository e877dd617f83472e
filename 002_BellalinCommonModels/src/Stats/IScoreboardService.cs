/*
 * Starts leaderboard work and returns result objects whose state reports progress. It can save a
 * score, or fetch scores either by page offset and size or by size alone.
 */
using Bellalin.Common.Models.Players.Profiles;

namespace Bellalin.Common.Models.Stats
{
	/// <summary>
	/// Reads and writes leaderboards.
	/// </summary>
	public interface IScoreboardService
	{
		IScoreboardSetResult SaveHighScore(ScoreboardId scoreboardId, IScore score);
		IScoreboardGetResult GetScores(IPlayerProfile profile, ScoreboardId scoreboardId, int pageOffset, int pageSize, ScoreboardType scoreboardType);
		IScoreboardGetResult FetchScores(ScoreboardId scoreboardId, ScoreboardType scoreboardType, int pageSize, IPlayerProfile profile);
	}
}
