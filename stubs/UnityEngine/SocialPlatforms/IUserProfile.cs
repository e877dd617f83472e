// Stand-in for UnityEngine.SocialPlatforms (Unity is not on this machine): a player's public profile.
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }

		string userName { get; }

		Texture2D image { get; }
	}
}
