// Stand-in for UnityEngine.Social (Unity is not on this machine): the active social platform, here
// a service that is present. With no account on the device sign-in fails and nothing loads or
// reports; with the one the host names (Account), that player signs in, and the scores and
// achievement progress reported are kept for the run.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	/// <summary>Unity's front end to the active social platform.</summary>
	public static class Social
	{
		static readonly LocalUser user = new LocalUser();

		/// <summary>The player's best score on each board, by board id.</summary>
		internal static readonly Dictionary<string, long> BestScores = new Dictionary<string, long>();

		static readonly Dictionary<string, double> progress = new Dictionary<string, double>();

		/// <summary>The name of the player whose account is on this device; null when there is none.</summary>
		public static string Account { get; set; }

		/// <summary>The player of this device; authenticated once Authenticate has signed the account in.</summary>
		public static ILocalUser localUser
		{
			get { return user; }
		}

		/// <summary>Calls back with the profiles of the ids that are known: only the signed-in player.</summary>
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			callback(user.authenticated && Array.IndexOf(userIDs, user.id) >= 0 ? new IUserProfile[] { user } : new IUserProfile[0]);
		}

		/// <summary>Keeps the score as the board's best for the signed-in player; calls back false when nobody is signed in.</summary>
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (user.authenticated)
			{
				long best;
				BestScores[board] = BestScores.TryGetValue(board, out best) ? Math.Max(best, score) : score;
			}
			callback(user.authenticated);
		}

		/// <summary>Keeps the achievement's progress (a percentage, never lowered); calls back false when nobody is signed in.</summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (user.authenticated)
			{
				double current;
				Social.progress[achievementID] = Social.progress.TryGetValue(achievementID, out current) ? Math.Max(current, progress) : progress;
			}
			callback(user.authenticated);
		}

		/// <summary>Opens the platform's achievements overlay, a native screen (recorded in Engine.JavaCalls); nothing without a signed-in player.</summary>
		public static void ShowAchievementsUI()
		{
			if (user.authenticated)
			{
				new AndroidJavaClass("com.google.android.gms.games.Games").CallStatic("ShowAchievementsUI");
			}
		}

		/// <summary>The local user: the account's player once signed in, else nobody.</summary>
		class LocalUser : ILocalUser
		{
			/// <summary>Made from the account's name, so it is the same in every run.</summary>
			public string id
			{
				get { return this.authenticated ? "g" + Convert.ToHexString(Encoding.UTF8.GetBytes(Account)) : string.Empty; }
			}

			public string userName
			{
				get { return this.authenticated ? Account : string.Empty; }
			}

			public Texture2D image
			{
				get { return null; }
			}

			public bool authenticated { get; private set; }

			/// <summary>Signs the device's account in; fails when there is none.</summary>
			public void Authenticate(Action<bool> callback)
			{
				this.authenticated = Account != null;
				callback(this.authenticated);
			}

			/// <summary>The signed-in player has no friends here: loads an empty list.</summary>
			public void LoadFriends(Action<bool> callback)
			{
				callback(this.authenticated);
			}
		}
	}
}
