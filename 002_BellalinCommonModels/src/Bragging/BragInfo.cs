using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.Bragging
{
	/// <summary>
	/// What a player brags about on the platform: a story level cleared, or a score on a
	/// leaderboard.
	/// </summary>
	public class BragInfo
	{
		public BragInfo(int levelId)
		{
			LevelId = levelId;
		}

		public BragInfo(ScoreboardId scoreboardId, int score)
		{
			ScoreboardId = scoreboardId;
			Score = score;
		}

		/// <summary>
		/// The cleared level; null for a score brag.
		/// </summary>
		public int? LevelId { get; private set; }

		/// <summary>
		/// The leaderboard of a score brag; null for a level brag.
		/// </summary>
		public ScoreboardId? ScoreboardId { get; private set; }

		public int Score { get; private set; }
	}
}
