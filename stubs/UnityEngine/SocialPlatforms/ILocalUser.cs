// Stand-in for UnityEngine.SocialPlatforms (Unity is not on this machine): the player of this device.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }

		void Authenticate(Action<bool> callback);

		void LoadFriends(Action<bool> callback);
	}
}
