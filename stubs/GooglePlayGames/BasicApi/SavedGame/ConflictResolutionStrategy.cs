// Stand-in for Google Play Games (not on this machine): how two saved-game versions are reconciled.
namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum ConflictResolutionStrategy
	{
		UseUnmerged,
	}
}
