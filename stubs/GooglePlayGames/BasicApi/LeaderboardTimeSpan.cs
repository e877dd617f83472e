// Stand-in for Google Play Games (not on this machine): the period a leaderboard page covers.
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardTimeSpan
	{
		AllTime = 3,
	}
}
