/*
 * Resolves Play Games user ids into IUserProfile objects for callers. A cached id or the signed-in
 * local user is answered at once; any other id is batched with all pending ids into one
 * Social.LoadUsers call. Each returned batch serves and caches the matching requests, ages the
 * rest and reissues the remaining ids, until every request is served or dropped after 100 rounds.
 * It also loads the local user's friend list and retries a failed load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Dramelix.PlatformSpecific.Players
{
    using Bellalin.Common.Models.Utilities;

    public sealed class AndroidUserManager
    {
        #region Fields

        /// <summary>
        /// Counts down on each failed friends load and is never refilled. Starting from 3, the
        /// first LoadFriends call gets up to two retries, and once the count reaches zero later
        /// calls get none.
        /// </summary>
        private int loadFriendsAttemptsRemaining = 3;

        private readonly Dictionary<string, IUserProfile> AndroidIdToUserProfile;
        /// <summary>
        /// Each entry holds the requested id, the callback to run, and the number of LoadUsers
        /// rounds it has waited.
        /// </summary>
        private readonly List<Tuple<string, Action<IUserProfile>, int>> outstandingRequests;

        #endregion

        #region Constructors

        public AndroidUserManager()
        {
            AndroidIdToUserProfile = new Dictionary<string, IUserProfile>();
            outstandingRequests = new List<Tuple<string, Action<IUserProfile>, int>>();
        }

        #endregion

        #region Methods

        public void LoadUserProfile(string userId, Action<IUserProfile> onProfileLoaded)
		{
			if( AndroidIdToUserProfile.ContainsKey(userId) )
			{
				onProfileLoaded(AndroidIdToUserProfile[userId]);
				return;
			}
	
			if (userId == Social.localUser.id)
            {
                onProfileLoaded(Social.localUser);
                return;
            }
	
			bool isNew = false;
			for (int i = 0; i < outstandingRequests.Count; ++i)
			{
				if (outstandingRequests[i].One == userId)
				{
					isNew = true;
					break;
				}
			}
	
			// A second request for an id already pending waits for the same load.
			outstandingRequests.Add(new Tuple<string, Action<IUserProfile>, int>(userId, onProfileLoaded, 0));
			// A load is issued only when no request for this id was already pending. Otherwise the
			// batch already requested carries it, because each round resends every pending id.
			if (!isNew)
			{
				LoadUsersInternal();
			}
		}
	
        public void LoadFriends()
        {
            Social.localUser.LoadFriends(OnFriendsLoaded);
        }

        #endregion

        #region Private Methods

        private void OnUsersLoaded(IUserProfile[] results)
        {
            // Duplicate requests for one id are each served: the removal and the index step back
            // let the next entry with the same id match the same result.
            for (int j = 0; j < outstandingRequests.Count; ++j)
            {
                for (int i = 0; results != null && i < results.Length; ++i)
                {
                    if (results[i].id == outstandingRequests[j].One)
                    {
                        AndroidIdToUserProfile[results[i].id] = results[i];
                        outstandingRequests[j].Two(results[i]);
                        outstandingRequests.RemoveAt(j);
                        --j;
                        break;
                    }
                }
            }

            // Each unserved request counts one more round. At 100 rounds it is dropped without its
            // callback ever running.
            for (int i = 0; i < outstandingRequests.Count; ++i)
            {
                Tuple<string, Action<IUserProfile>, int> current = outstandingRequests[i];
                current.Three++;
                outstandingRequests[i] = current;

                if (current.Three >= 100)
                {
                    outstandingRequests.RemoveAt(i);
                    --i;
                }
            }

            // Reissues a batch for whatever remains; the chain stops once the list is empty.
            LoadUsersInternal();
        }

        private void LoadUsersInternal()
        {
            if (outstandingRequests.Count == 0)
            {
                return;
            }

            string[] userIds = new string[outstandingRequests.Count];
            for (int i = 0; i < outstandingRequests.Count; ++i)
            {
                userIds[i] = outstandingRequests[i].One;
            }

            Social.LoadUsers(userIds, OnUsersLoaded);
        }

        private void OnFriendsLoaded(bool success)
        {
            if (!success)
            {
                loadFriendsAttemptsRemaining--;
                if (loadFriendsAttemptsRemaining > 0)
                {
                    Social.localUser.LoadFriends(OnFriendsLoaded);
                }
            }
        }

        #endregion
    }
}
