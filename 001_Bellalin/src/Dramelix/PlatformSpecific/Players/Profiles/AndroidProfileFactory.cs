/*
 * Builds the game's player profiles from the Social local user on Play Games and from other
 * Android users' ids. The primary profile object is created once, either as a fake placeholder
 * when login times out or as the signed-in account. A fake one is later converted in place to the
 * real id and reloaded from the repository. Other players' profiles start as placeholders that
 * AndroidUserManager callbacks fill in. Textures that are not usable yet are queued and retried
 * from Update every half second once authenticated, and valid ones are also published into
 * PlayerProfileTextures by network id.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Network.Graphics;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Achievements;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Unity.Assets.Graphics;
using UnityEngine;
using Dramelix.PlatformSpecific.Persistence;
using UnityEngine.SocialPlatforms;

namespace Dramelix.PlatformSpecific.Players.Profiles
{
    using Bellalin.Common.Models.Utilities;

    public sealed class AndroidProfileFactory : PlayerProfileFactory
    {
        #region Fields

        private readonly PlatformServicesType platformServicesType;
        private readonly AndroidUserManager userManager;

        /// <summary>
        /// Once true, Update stops polling Social.localUser and instead ticks the picture retry
        /// queue.
        /// </summary>
        private bool hasAuthenticated;
        /// <summary>
        /// The single primary profile object, reused across calls; a fake one is upgraded in place
        /// rather than replaced.
        /// </summary>
        private NetworkProfile primaryUserProfile;
        private bool hasCreatedPrimaryUserProfileObject;
		/// <summary>
		/// Reentrancy guard pair: a call to CreatePrimaryProfile made while another is in progress
		/// sets callBackWhenReady, and EndCreatePrimaryProfileCall then runs creation once more.
		/// </summary>
		private bool callBackWhenReady;
		private bool isActivelyCreatingPrimaryProfile;
        /// <summary>
        /// False until the first CreatePrimaryProfile call, which only sets it and returns null.
        /// </summary>
        private bool dontSkipFirstPrimaryProfileCheck;
        private bool createFakePrimaryProfile;
        /// <summary>
        /// Caches handed-out network profiles by PlayerId, while profileLookup caches resolved user
        /// profiles by network id string.
        /// </summary>
        private Dictionary<PlayerId, INetworkProfile> networkProfileLookup;
		private Dictionary<string, IUserProfile> profileLookup;
        /// <summary>
        /// Starts at 1 s and is reset to 0.5 s after each retry pass.
        /// </summary>
        private float timeUntilNextPictureRefresh;
        private List<Tuple<INetworkProfile, IUserProfile>> pendingImageRecalls;

        #endregion

        #region Constructors

        private readonly IPlatformServices platformServices;

		/// <summary>
		/// playerRepository has to be an AndroidPlayerRepository, or the cast below throws.
		/// Subscribing to its StorageReady event lets a primary profile be built once storage is
		/// ready, if none exists yet.
		/// </summary>
		public AndroidProfileFactory(ISettings settings, IPictureFactory pictureFactory, IPlayerRepository playerRepository, PlatformServicesType platformServicesType, EntitlementManager entitlementManager, AndroidUserManager userManager, IPlatformServices platformServices, IEventTracker eventTracker)
            : base(pictureFactory, settings, playerRepository, entitlementManager, eventTracker)
        {
            this.platformServicesType = platformServicesType;
            this.userManager = userManager;
            this.platformServices = platformServices;
            
            hasAuthenticated = false;
            primaryUserProfile = null;
			isActivelyCreatingPrimaryProfile = false;
			hasCreatedPrimaryUserProfileObject = false;
			callBackWhenReady = false;

            IsFinishedLoggingIn = false;
            SecondsSinceStartedBeforeLoggingIn = 0.0f;
            createFakePrimaryProfile = false;
            networkProfileLookup = new Dictionary<PlayerId, INetworkProfile>();
			profileLookup = new Dictionary<string, IUserProfile>();
            timeUntilNextPictureRefresh = 1.0f;
            pendingImageRecalls = new List<Tuple<INetworkProfile, IUserProfile>>();

            ((AndroidPlayerRepository)playerRepository).StorageReady += PlayerRepositoryStorageIsReady;
            UpdatePrimaryProfile();
        }

        #endregion

        #region Properties

        public bool IsFinishedLoggingIn { get; private set; }
        public float SecondsSinceStartedBeforeLoggingIn { get; private set; }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Zeroing the timer and setting createFakePrimaryProfile stops the login timer from
        /// growing. It also lets CreatePrimaryProfile build a fake profile without waiting for
        /// sign-in.
        /// </summary>
        public void ForceCreateFakePrimaryProfile()
        {
            SecondsSinceStartedBeforeLoggingIn = 0.0f;
            createFakePrimaryProfile = true;
            UpdatePrimaryProfile();
        }

        public void Update(float deltaTime)
        {
            //This is tick the profile for updated picture
            if (hasAuthenticated)
            {
                timeUntilNextPictureRefresh -= deltaTime;
                if (timeUntilNextPictureRefresh <= 0.0f)
                {
                    // Walks backwards and removes each entry before retrying it. TrySetPicture
                    // appends entries whose texture is still unusable past the current index, so
                    // they wait for the next pass. A null user profile marks the primary player,
                    // whose image comes from Social.localUser.
                    for ( int i = pendingImageRecalls.Count - 1; i >= 0; --i)
                    {
                        Tuple<INetworkProfile, IUserProfile> current = pendingImageRecalls[i];
                        pendingImageRecalls.RemoveAt(i);
                        Texture2D newTex = current.Two == null ? Social.localUser.image : current.Two.image;
                        TrySetPicture(current.One, current.Two, newTex);
                    }
                    timeUntilNextPictureRefresh = 0.5f;
                }
            }
            //If we haven't authenticate yet, try to update the primary profile to see if login succeeded.
            else if (Social.localUser.authenticated)
            {
                hasAuthenticated = true;
                SecondsSinceStartedBeforeLoggingIn = 0.0f;
                // Sign-in has succeeded, so the fake-profile request is cancelled. A missing or
                // fake primary profile is then rebuilt to get the real id.
                createFakePrimaryProfile = false;

                if (ProfileManager.PrimaryProfile == null || ProfileManager.PrimaryProfile.PlayerId.IsFake)
                {
                    UpdatePrimaryProfile();
                }
            }

            //Update the time we've been alive without the user logging in
            if (!IsFinishedLoggingIn && !createFakePrimaryProfile)
            {
                // Capping each frame at 1/15 s keeps a long frame from counting fully; a 0.2 s
                // frame adds about 0.067 s. The timer stops once login finishes or a fake profile
                // is requested.
                SecondsSinceStartedBeforeLoggingIn += Math.Min(1.0f / 15.0f, deltaTime);
            }
        }

        public override INetworkProfile CreateNetworkProfile(PlayerId playerId)
        {
            // A cached profile is returned as it is, with its picture reapplied if the user
            // profile has arrived since.
            if (networkProfileLookup.ContainsKey(playerId))
            {
                if (profileLookup.ContainsKey(playerId.NetworkIdString))
                {
                    IUserProfile userProfile = profileLookup[playerId.NetworkIdString];
                    if (userProfile != null)
                    {
                        TrySetPicture(networkProfileLookup[playerId], userProfile, userProfile.image);
                    }
                }

                return networkProfileLookup[playerId];
            }

            INetworkProfile user = PrimaryProfile as INetworkProfile;
            if (user != null && user.PlayerId == playerId)
            {
				// The primary player is served from the primary profile, with its picture from
				// Social.localUser, and is cached under its id.
				PrimaryProfileUsed = true;

				TrySetPicture(user, null, Social.localUser.image);

                if (!networkProfileLookup.ContainsKey(playerId))
                {
                    networkProfileLookup.Add(playerId, user);
                }

                return user;
            }

            NetworkProfile profile = null;

            // Only ANDROID_USER ids get a profile. For any other type profile stays null, and that
            // null is cached and returned by later calls too.
            if( playerId.PlayerType == PlayerType.ANDROID_USER )
			{
				string AndroidUserId = playerId.NetworkIdString;

				// Placeholder name until the callback runs. The callback may run right away for a
				// cached or local user, or after one or more LoadUsers rounds. If the request is
				// dropped after 100 rounds, the name stays Loading.
				profile = new NetworkProfile(playerId, "Loading", null, EntitlementManager);

				userManager.LoadUserProfile(AndroidUserId, (userProfile) =>
					{
						if( !profileLookup.ContainsKey(AndroidUserId) )
						{
							//This might happen immediately if we got the profile already. That is fine.
							profileLookup.Add(AndroidUserId, userProfile);
						}

                        if(profile != null)
                        {
                            if (userProfile != null)
						    {
                                profile.UpdateName(userProfile.userName);
							    TrySetPicture(profile, userProfile, userProfile.image);
						    }
						}
					});
            }

            if (!networkProfileLookup.ContainsKey(playerId))
            {
                //This might happen immediately if we got the profile already. That is fine.
                networkProfileLookup.Add(playerId, profile);
            }

            return profile;
        }

        #endregion

        /// <summary>
        /// Does nothing unless Social.localUser is authenticated. Otherwise it cancels the
        /// fake-profile request, so the next build uses the real account.
        /// </summary>
        public void RefreshPrimaryProfileAfterAuthentication()
        {
            if (!Social.localUser.authenticated)
            {
                return;
            }

            createFakePrimaryProfile = false;
            UpdatePrimaryProfile();
        }

        #region ,Methods
        protected override IPlayerProfile CreatePrimaryProfile(ISettings settings)
        {
            // Steps: skip the first call, defer nested calls, and wait for sign-in unless a fake
            // profile is requested. Then create or upgrade the single profile, and for a real
            // account wait until the repository has attempted a load. Only the real path marks
            // login finished; a fake profile is returned with IsFinishedLoggingIn still false, so
            // PlatformServices keeps the sign-in button shown.
            if (!dontSkipFirstPrimaryProfileCheck)
            {
                dontSkipFirstPrimaryProfileCheck = true;
                return null;
            }

            if (isActivelyCreatingPrimaryProfile)
            {
                callBackWhenReady = true;
                return null;
            }
            isActivelyCreatingPrimaryProfile = true;

            //Check login
            bool isAuthenticated = Social.localUser.authenticated;
            if (!isAuthenticated && !createFakePrimaryProfile)
            {
                return EndCreatePrimaryProfileCall(settings);
            }

            if( !createFakePrimaryProfile )
            {
                hasAuthenticated = true;
            }

            //Get profile
            if (primaryUserProfile == null && !hasCreatedPrimaryUserProfileObject)
            {
                hasCreatedPrimaryUserProfileObject = true;
                PlayerId playerId;
                string name;
                if (createFakePrimaryProfile)
                {
                    name = string.Empty;
                    playerId = PlayerId.GetFakePlayerId();
                }
                else
                {
                    name = Social.localUser.userName;
                    playerId = new PlayerId(PlayerType.ANDROID_USER, Social.localUser.id);
                }
                primaryUserProfile = new NetworkProfile(playerId, name, PlayerRepository, settings, platformServicesType, EntitlementManager);
            }
            else if (primaryUserProfile != null)
            {
                //Update fake profile with gps
                if (primaryUserProfile.PlayerId.IsFake && !createFakePrimaryProfile)
                {
                    string name = Social.localUser.userName;
                    PlayerId playerId = new PlayerId(PlayerType.ANDROID_USER, Social.localUser.id);
                    // The fake id is replaced by the real one, and the player's data is loaded
                    // again under that id.
                    primaryUserProfile.SetPlayerId(playerId, PlayerId.Empty);
                    primaryUserProfile.UpdateName(name);
                    PlayerRepository.Load(primaryUserProfile, playerId);
                }
            }

            // Returns null until the repository has attempted its load. A later call, such as the
            // one from the StorageReady handler, builds the profile again.
            if (!createFakePrimaryProfile && !((AndroidPlayerRepository)PlayerRepository).HasAttemptedLoad)
            {
                return EndCreatePrimaryProfileCall(settings);
            }
            else if (!createFakePrimaryProfile)
            {
                TrySetPicture(primaryUserProfile, null, Social.localUser.image);
                primaryUserProfile.HasUpdated = true;
            }

            if (!createFakePrimaryProfile)
            {
                IsFinishedLoggingIn = true;
            }

            isActivelyCreatingPrimaryProfile = false;
            callBackWhenReady = false;
            return primaryUserProfile;
        }

        /// <summary>
        /// A usable texture creates the updatable picture on first use and is also stored in
        /// PlayerProfileTextures by network id. An unusable one queues the pair for Update, and
        /// each such call adds another entry.
        /// </summary>
        private void TrySetPicture(INetworkProfile user, IUserProfile userProfile, Texture2D texture)
        {
            if (IsValidImage(texture))
            {
                if (user.Picture == null)
                {
                    user.Picture = PictureFactory.CreateUpdatablePicture();
                }

                platformServices.PlayerProfileTextures[user.PlayerId.NetworkIdString] = texture;

                (user.Picture as UnityUpdatablePicture).UpdateToTexture(texture);
            }
            else
            {
                pendingImageRecalls.Add(new Tuple<INetworkProfile, IUserProfile>(user, userProfile));
            }
        }

        /// <summary>
        /// Clears the in-progress flag, then reruns creation once if a nested call was deferred in
        /// the meantime; otherwise returns null.
        /// </summary>
        private IPlayerProfile EndCreatePrimaryProfileCall(ISettings settings)
        {
            isActivelyCreatingPrimaryProfile = false;
            if (callBackWhenReady)
            {
                callBackWhenReady = false;
                return CreatePrimaryProfile(settings);
            }
            else
            {
                return null;
            }
        }

        private void PlayerRepositoryStorageIsReady(object sender, EventArgs e)
        {
            if (ProfileManager.PrimaryProfile == null)
            {
                UpdatePrimaryProfile();
            }
        }

        private bool IsValidImage(Texture2D image)
        {
            // A texture whose native pointer is still zero has no GPU resource yet, so it is
            // treated like a missing one and retried later.
            if (image == null || image.GetNativeTexturePtr() == IntPtr.Zero)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
