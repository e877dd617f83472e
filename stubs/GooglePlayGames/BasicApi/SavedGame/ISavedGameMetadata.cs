// Stand-in for Google Play Games (not on this machine): an opened saved game.
namespace GooglePlayGames.BasicApi.SavedGame
{
	public interface ISavedGameMetadata
	{
	}
}
