// Stand-in for UnityEngine.SocialPlatforms (Unity is not on this machine): one leaderboard entry.
namespace UnityEngine.SocialPlatforms
{
	public interface IScore
	{
		string userID { get; }

		int rank { get; }

		long value { get; }
	}
}
