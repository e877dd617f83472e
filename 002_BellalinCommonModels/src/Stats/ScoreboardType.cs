namespace Bellalin.Common.Models.Stats
{
	/// <summary>
	/// The scope of a leaderboard page.
	/// </summary>
	public enum ScoreboardType
	{
		Global,
		Friends,
		Guild,
		PersonalBest,
		SCORECHASE
	}
}
