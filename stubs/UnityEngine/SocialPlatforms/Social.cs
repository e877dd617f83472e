// Stand-in for UnityEngine.Social (Unity is not on this machine): the active social platform, here
// a service that is present but has no account: sign-in fails and nothing loads or reports.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	/// <summary>Unity's front end to the active social platform.</summary>
	public static class Social
	{
		static readonly ILocalUser user = new NoAccountLocalUser();

		/// <summary>The player of this device; never authenticated here.</summary>
		public static ILocalUser localUser
		{
			get { return user; }
		}

		/// <summary>Calls back with no profiles: without an account no user can be looked up.</summary>
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			callback(new IUserProfile[0]);
		}

		/// <summary>Calls back false: a score needs a signed-in account.</summary>
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			callback(false);
		}

		/// <summary>Calls back false: achievement progress needs a signed-in account.</summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			callback(false);
		}

		/// <summary>Shows nothing: there is no platform overlay without an account.</summary>
		public static void ShowAchievementsUI()
		{
		}

		/// <summary>The local user of a platform on which nobody can sign in.</summary>
		class NoAccountLocalUser : ILocalUser
		{
			public string id
			{
				get { return string.Empty; }
			}

			public string userName
			{
				get { return string.Empty; }
			}

			public Texture2D image
			{
				get { return null; }
			}

			public bool authenticated
			{
				get { return false; }
			}

			public void Authenticate(Action<bool> callback)
			{
				callback(false);
			}

			public void LoadFriends(Action<bool> callback)
			{
				callback(false);
			}
		}
	}
}
