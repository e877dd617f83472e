// Stand-in for Google Play Games (not on this machine): where a leaderboard page starts.
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardStart
	{
		TopScores = 1,
		PlayerCentered = 2,
	}
}
