namespace Bellalin.Common.Models.Stats
{
	/// <summary>
	/// Progress of a leaderboard read or write.
	/// </summary>
	public enum ScoreboardResultState
	{
		Pending,
		Success,
		NoResults,
		Error,
		QueryFailed,
		PrivilegesNotAllowed,
		WRITING_VALUE,
		WRITE_FAILED,
		UNSUPPORTED
	}
}
