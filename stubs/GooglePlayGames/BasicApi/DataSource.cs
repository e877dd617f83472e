// Stand-in for Google Play Games (not on this machine): where saved-game data is read from.
namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork,
	}
}
