// Stand-in for Google Play Games (not on this machine): which players a leaderboard page covers.
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardCollection
	{
		Public = 1,
		Social = 2,
	}
}
