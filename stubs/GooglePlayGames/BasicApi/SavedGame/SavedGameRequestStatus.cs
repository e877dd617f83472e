// Stand-in for Google Play Games (not on this machine): the outcome of a saved-game request.
namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus
	{
		Success = 1,
		AuthenticationError = -3,
	}
}
