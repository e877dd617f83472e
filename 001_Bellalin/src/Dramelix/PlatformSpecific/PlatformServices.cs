/*
 * Adapts the shared platform-services base to Android with Google Play Games. The constructor
 * fixes the platform settings and activates Play Games as the Social backend. The factory
 * overrides build the Android profile factory, then the network transport and a scoreboard
 * service. Update starts sign-in once, ticks the transport and profile factory, shows or hides the
 * title's sign-in button as login progresses, and copies the sign-in result into the achievement
 * and leaderboard flags. CreatePlayerProfileFactory should run before CreateSessionManager, which
 * hands the scoreboard service whatever profile factory is set at that point. Two static lookups
 * turn achievement and leaderboard ids into string keys.
 */
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using SharedTouchController;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Network.Graphics;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Players;
using Dramelix.PlatformSpecific.Players;
using Dramelix.PlatformSpecific.Players.Profiles;
using Dramelix.PlatformSpecific.Persistence;
using Dramelix.PlatformSpecific.Network;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Network.Voice;
using Bellalin.Common.Models.Network.Presence;
using Dramelix.PlatformSpecific.Tracing;
using Dramelix.PlatformSpecific.Achievements;
using Bellalin.Common.Models.Achievements;
using Dramelix.PlatformSpecific.Entitlements;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Resources;

namespace Dramelix.PlatformSpecific
{
    public class PlatformServices : BasePlatformServices
    {
        /// <summary>
        /// The time to wait before inferring that PlayGames never autoauthenticates and auth was a failure
        /// </summary>
        private const float TimeOutBeforeGivingUpLogin = 3.0f;

        /// <summary>
        /// Call this in an effort to prevent stripping on iOS. It does nothing.
        /// </summary>
        public static void LoadModules()
        {
        }

        /// <summary>
        /// Handle on the native alert class, whose static ShowAlert method ShowDialog calls. As a
        /// static field initializer it is created when the type is first used, before any instance
        /// exists.
        /// </summary>
        public static AndroidJavaClass GlobalAndroidJavaClass = new AndroidJavaClass("com.astricstore.nativealert.NativeAlert");

        /// <summary>
        /// Created in CreateSessionManager, ticked by Update while set, and disposed and cleared by
        /// CleanUpNativeResources.
        /// </summary>
        private AndroidServiceNetworkTransport networkTransport;

        /// <summary>
        /// Typed copy of the factory that is also stored in PlayerProfileFactory. Update uses it to
        /// reach Android-only members such as the login timer and the fake-profile fallback. It is
        /// null until CreatePlayerProfileFactory runs.
        /// </summary>
        private AndroidProfileFactory androidProfileFactory;

        /// <summary>
        /// One instance is shared with the profile factory, so its cached user profiles and pending
        /// lookups outlive any single profile request.
        /// </summary>
        private AndroidUserManager userManager = new AndroidUserManager();

        /// <summary>
        /// Set by a failed sign-in callback and cleared by Update when it shows the cannot-save
        /// dialog, so the dialog appears once per failure.
        /// </summary>
        private bool showSignInMessageOnUpdate;

		/// <summary>
		/// Static result of the sign-in attempt. It stays false until the callback reports success,
		/// and Update copies it into the achievement and leaderboard flags.
		/// </summary>
		public static bool HasAPISucceededAuth = false;

		/// <summary>
        /// Hides the constructor.
        /// </summary>
        protected PlatformServices() : base(new GameServiceSettings(PlatformServicesType.GooglePlayGames, "Android", PlatformType.Android, false, false, false, false, false, true, false, false, true, ControllerId.None, false, true, true, false, false, true, true, false, false, false, false, false, false, false, false, false, true, false, false, false, 15, Bellalin.Common.Models.Network.Presence.PresenceDetailLevel.None, 0f, 0f, true, true, true, false, true, true, false, true, AntiAliasingType.MULTI_SAMPLE_FOUR, true, false, true, true, false, true, 1f, false, true, true, true, new Bellalin.Common.Models.Stats.ScoreboardType[] { Bellalin.Common.Models.Stats.ScoreboardType.SCORECHASE, Bellalin.Common.Models.Stats.ScoreboardType.Friends }, StringId.ACH_GPG, StringId.ACH_GC, StringId.ACH_APP, false, null, null, null, StringId.ACH_GUIDE_GPG, StringId.ACH_GUIDE_GC, false, true, false, true, false, 2, StringId.ENTITLEMENT_SETTINGS_MESSAGE_NEW_ANDROID))
        {
            // These members are set before any factory override runs. CreatePlayerProfileFactory
            // passes EntitlementManager to the profile factory, the profile factory writes
            // textures into PlayerProfileTextures, and Update calls PlatformOverlay.Update without
            // a null check.
            PlatformOverlay = new PlatformInterop.AndroidPlatformOverlay();

            PlayerProfileTextures = new Dictionary<string, Texture2D>();

            EntitlementManager = new AndroidEntitlementManager();

            TouchScriptEventForwarder dontUseThisReferenceJustMakeOne = new TouchScriptEventForwarder();

            // The configuration goes to InitializeInstance before Activate, so the activated
            // platform uses it, including saved-games support.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
                .Build();
            
            // Activate the Play Games platform. This will make it the default
            // implementation of canonical platform.
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = false;
            PlayGamesPlatform.Activate();

            // The constructor does not start sign-in; Update starts it on its first call.
            showSignInMessageOnUpdate = false;
            hasFirstUpdated = false;
        }

        bool hasFirstUpdated;

        /// <summary>
        /// Builds the Android factory over an AndroidPlayerRepository rooted at PersistentDataPath.
        /// It hands the factory the shared user manager and this instance, which the factory uses
        /// to publish textures into PlayerProfileTextures. EventTracker is assigned in
        /// InitializePaths, so that call needs to have run for the factory to get the combined
        /// tracker.
        /// </summary>
        public override IPlayerProfileFactory CreatePlayerProfileFactory(IPictureFactory pictureFactory, ISettings settings)
        {
            androidProfileFactory = new AndroidProfileFactory(settings, pictureFactory, new AndroidPlayerRepository(GameServiceSettings, PersistentDataPath), GameServiceSettings.PlatformServicesType, EntitlementManager, userManager, this, EventTracker);
            PlayerProfileFactory = androidProfileFactory;
            return PlayerProfileFactory;
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);

            if (!hasFirstUpdated)
            {
                hasFirstUpdated = true;
                // The callback may arrive on a later frame. On success it lets the profile factory
                // swap in the real account. On failure it only raises a flag, because the dialog
                // needs localized strings that may not be loaded yet.
                Social.localUser.Authenticate(success => 
                {
                    HasAPISucceededAuth = success;
                    if (success)
                    {
                        androidProfileFactory.RefreshPrimaryProfileAfterAuthentication();
                    }
                    else
                    {
                        showSignInMessageOnUpdate = true;
                    }
                });
            }

            if (networkTransport != null)
            {
                networkTransport.Update(elapsedTime);
            }

            // Login timeout: the factory's timer grows by at most 1/15 s per frame. At 30 fps
            // (1/30 s frames) it passes 3 s after 91 frames; with 0.5 s frames each frame counts
            // only 1/15 s, so it takes 46 frames. Checking the button flag first makes the
            // fallback fire once, and ForceCreateFakePrimaryProfile also zeroes the timer and
            // stops it growing. Once the factory reports login finished, the button is hidden on
            // that frame.
            if (androidProfileFactory != null)
            {
                androidProfileFactory.Update(elapsedTime);

                // If the android user profile factory finishes logging in the user, hide the sign in button.
                if (androidProfileFactory.IsFinishedLoggingIn)
                {
                    GameServiceSettings.ShowSignInUIOnTitleDynamicallyPlumbed = false;
                }
                // After a grace period, if we haven't authenticated yet, we should show the sign in button.
                else if (!GameServiceSettings.ShowSignInUIOnTitleDynamicallyPlumbed && androidProfileFactory.SecondsSinceStartedBeforeLoggingIn > PlatformServices.TimeOutBeforeGivingUpLogin)
                {
                    // However, we should also create a fake primary profile.
                    androidProfileFactory.ForceCreateFakePrimaryProfile();
                    GameServiceSettings.ShowSignInUIOnTitleDynamicallyPlumbed = true;
                }
            }

            PlatformOverlay.Update();

            // Re-applied every frame, so these flags follow HasAPISucceededAuth without any
            // separate notification.
            GameServiceSettings.ShowAchievementsDynamicallyPlumbed = HasAPISucceededAuth;
            GameServiceSettings.AllowLeaderboardsDynamicallyPlumbed = HasAPISucceededAuth;            

            // The dialog waits until localized strings exist, because ShowDialog localizes every
            // id. Until then the flag stays set and this check repeats each frame.
            if (showSignInMessageOnUpdate && Bellalin.Unity.Assets.Resources.Strings.LocalizedStrings != null)
            {
                showSignInMessageOnUpdate = false;
                // The platform type and services type are passed as format arguments for the
                // message text.
                ShowDialog(StringId.YOUR_PLAYER_DATA_CAN_NOT_BE_SAVED_TITLE, StringId.YOUR_PLAYER_DATA_CAN_NOT_BE_SAVED_MESSAGE, StringId.YOUR_PLAYER_DATA_CAN_NOT_BE_SAVED_BUTTON, GameServiceSettings.PlatformType, GameServiceSettings.PlatformServicesType);
            }
        }

        /// <summary>
        /// The transport is built first because the scoreboard service sends through it; then the
        /// base creates the session manager. The scoreboard service receives whatever
        /// PlayerProfileFactory holds at this point.
        /// </summary>
        public override ISessionManager CreateSessionManager 
            (IInputManager inputManager,
            INotificationFactory notificationFactory,
            INetworkMessageFactory networkMessageFactory,
            INotificationManager notificationManager,
            IPictureFactory pictureFactory,
            IPlayerFactory playerFactory,
            IPuzzleModeFactory puzzleModeFactory,
            ISettings settings,
            IVoiceChannelFactory voiceChannelFactory,
            IPresenceFactory presenceFactory)
        {
            // Wrap in a service network transport to expose custom messages, in addition to connecting to the platform servers.
            networkTransport = new AndroidServiceNetworkTransport(networkMessageFactory, new AndroidNetworkTransport(networkMessageFactory, presenceFactory));

			ScoreboardService = new Bellalin.Common.Models.Stats.NetworkScoreboardService(networkMessageFactory, networkTransport, PlayerProfileFactory, GameServiceSettings.PrefetchOtherScoreboardTypes, GameServiceSettings.ScoreboardCacheTimeInMinutes, GameServiceSettings.ScoreboardTypesToDisplay);

            return base.CreateSessionManager(inputManager, notificationFactory, networkMessageFactory, notificationManager, pictureFactory, playerFactory, puzzleModeFactory, settings, voiceChannelFactory, presenceFactory);
        }

        /// <summary>
        /// Opens only the achievements screen of the active Social platform, which the constructor
        /// set to Play Games.
        /// </summary>
        public override void ShowSocialUI()
        {
            Social.ShowAchievementsUI();
        }
        public override void ShowRatingUI()
        {
            // Does nothing when no ReviewMaker is set.
            if (ReviewMaker != null)
            {
                ReviewMaker.PromptUserForReview();
            }
        }

        public override void MarkAchievementAsComplete(PlayerId profile, AchievementId achievement)
        {
			// In the Social API a progress of 100.0 means fully unlocked. The key comes from
			// GetGoogleKeyForAchievement, and the callback does not use the reported result.
			Social.ReportProgress(GetGoogleKeyForAchievement(achievement), 100.0, success =>
			{ 
				
			});
        }

        public override void ShowDialog(StringId title, StringId message, StringId ok, params object[] messageParams)
        {
            // Title, message and button are localized separately, and messageParams apply only to
            // the message. The two trailing empty strings are passed to the native method as they
            // are.
            GlobalAndroidJavaClass.CallStatic("ShowAlert", Bellalin.Unity.Assets.Resources.Strings.Localize(title), Bellalin.Unity.Assets.Resources.Strings.Localize(message, messageParams), Bellalin.Unity.Assets.Resources.Strings.Localize(ok), string.Empty, string.Empty);
        }

        protected override void InitializePaths(string persistentDataPath, string temporaryDataPath)
        {
            // The combined tracker fans each event out to Unity Analytics and to the Android
            // tracker. It is in place before base.InitializePaths runs.
            EventTracker = new MultipleEventTracker();
            (EventTracker as MultipleEventTracker).AddEventTracker(new UnityAnalyticsEventTracker());
            (EventTracker as MultipleEventTracker).AddEventTracker(new AndroidEventTracker());

            base.InitializePaths(persistentDataPath, temporaryDataPath);
        }

        protected override void CleanUpNativeResources()
        {
            base.CleanUpNativeResources();

            // Nulling the field after Dispose makes Update skip the transport and makes a repeated
            // cleanup skip a second Dispose.
            if (networkTransport != null)
            {
                networkTransport.Dispose();
                networkTransport = null;
            }
        }

        /// <summary>
        /// An AchievementId without a case (the game's own achievements and the act trackers)
        /// takes a key made from its name.
        /// </summary>
        internal static string GetGoogleKeyForAchievement(AchievementId achievement)
        {
            // Each listed case returns the same string the fallback would build; for example,
            // SCORE_BUSTER_1 gives GPG_ACHIEVEMENT_ID_SCORE_BUSTER_1. The difference is that
            // listed keys stay fixed if the enum member is renamed, while any other member's key
            // follows its current name.
            switch (achievement)
            {
                case AchievementId.SCORE_BUSTER_1:
                    return "GPG_ACHIEVEMENT_ID_SCORE_BUSTER_1";
                case AchievementId.SCORE_BUSTER_2:
                    return "GPG_ACHIEVEMENT_ID_SCORE_BUSTER_2";
                case AchievementId.SCORE_BUSTER_3:
                    return "GPG_ACHIEVEMENT_ID_SCORE_BUSTER_3";
                case AchievementId.PIECE_BAG:
                    return "GPG_ACHIEVEMENT_ID_PIECE_BAG";
                case AchievementId.BIG_BAG:
                    return "GPG_ACHIEVEMENT_ID_BIG_BAG";
                case AchievementId.HUGE_BAG:
                    return "GPG_ACHIEVEMENT_ID_HUGE_BAG";
                case AchievementId.SIZABLE_STAR:
                    return "GPG_ACHIEVEMENT_ID_SIZABLE_STAR";
                case AchievementId.GREAT_STAR:
                    return "GPG_ACHIEVEMENT_ID_GREAT_STAR";
                case AchievementId.CRAZY_STAR:
                    return "GPG_ACHIEVEMENT_ID_CRAZY_STAR";
                case AchievementId.SMILE:
                    return "GPG_ACHIEVEMENT_ID_SMILE";
                case AchievementId.BIG_SMILE:
                    return "GPG_ACHIEVEMENT_ID_BIG_SMILE";
                case AchievementId.CHIP:
                    return "GPG_ACHIEVEMENT_ID_CHIP";
                case AchievementId.SLICE:
                    return "GPG_ACHIEVEMENT_ID_SLICE";
                case AchievementId.BATTER_UP:
                    return "GPG_ACHIEVEMENT_ID_BATTER_UP";
                case AchievementId.DEEP_FRIED:
                    return "GPG_ACHIEVEMENT_ID_DEEP_FRIED";
                case AchievementId.THICK_CUT:
                    return "GPG_ACHIEVEMENT_ID_THICK_CUT";
                case AchievementId.PRESS_X1_BEGINNER:
                    return "GPG_ACHIEVEMENT_ID_PRESS_X1_BEGINNER";
                case AchievementId.PRESS_X1_EASY:
                    return "GPG_ACHIEVEMENT_ID_PRESS_X1_EASY";
                case AchievementId.PRESS_X1_MEDIUM:
                    return "GPG_ACHIEVEMENT_ID_PRESS_X1_MEDIUM";
                case AchievementId.PRESS_X1_HARD:
                    return "GPG_ACHIEVEMENT_ID_PRESS_X1_HARD";
                case AchievementId.PRESS_X1_PRO:
                    return "GPG_ACHIEVEMENT_ID_PRESS_X1_PRO";
                case AchievementId.PRESS_X1_EXPERT:
                    return "GPG_ACHIEVEMENT_ID_PRESS_X1_EXPERT";
            }

            return "GPG_ACHIEVEMENT_ID_" + achievement.ToString().ToUpperInvariant();
        }

        /// <summary>
        /// A ScoreboardId without a case (the game's own boards: the arcade modes, overall and
        /// quests) takes a key made from its name.
        /// </summary>
        internal static string GetGoogleKeyForLeaderboard(Bellalin.Common.Models.Stats.ScoreboardId scoreboard)
        {
            // Listed cases drop the _LB suffix, so REVIVE_TODAY_LB maps to
            // GPG_LEADERBOARD_ID_REVIVE_TODAY. An unlisted member keeps its whole upper-cased name
            // after the prefix, suffix included.
            switch (scoreboard)
            {
                case Bellalin.Common.Models.Stats.ScoreboardId.REVIVE_TODAY_LB:
                    return "GPG_LEADERBOARD_ID_REVIVE_TODAY";
                case Bellalin.Common.Models.Stats.ScoreboardId.REVIVE_EVENT_LB:
                    return "GPG_LEADERBOARD_ID_REVIVE_EVENT";
                case Bellalin.Common.Models.Stats.ScoreboardId.SCORECHASE_LB:
                    return "GPG_LEADERBOARD_ID_SCORECHASE";
                case Bellalin.Common.Models.Stats.ScoreboardId.WEEKLY_LB:
                    return "GPG_LEADERBOARD_ID_WEEKLY";
                case Bellalin.Common.Models.Stats.ScoreboardId.DAILY_LB:
                    return "GPG_LEADERBOARD_ID_DAILY";
                case Bellalin.Common.Models.Stats.ScoreboardId.FRIENDS_LB:
                    return "GPG_LEADERBOARD_ID_FRIENDS";
                case Bellalin.Common.Models.Stats.ScoreboardId.MAX_REACHED_LB:
                    return "GPG_LEADERBOARD_ID_MAX_REACHED";
                case Bellalin.Common.Models.Stats.ScoreboardId.LEVEL_LB:
                    return "GPG_LEADERBOARD_ID_LEVEL";
                case Bellalin.Common.Models.Stats.ScoreboardId.SCORECHASE_LIVES_LB:
                    return "GPG_LEADERBOARD_ID_SCORECHASE_LIVES";
                case Bellalin.Common.Models.Stats.ScoreboardId.SCORECHASE_MEDALS_LB:
                    return "GPG_LEADERBOARD_ID_SCORECHASE_MEDALS";
                case Bellalin.Common.Models.Stats.ScoreboardId.BEAT_HIGH_SCORE_LB:
                    return "GPG_LEADERBOARD_ID_BEAT_HIGH_SCORE";
                case Bellalin.Common.Models.Stats.ScoreboardId.EVENT_TOTAL_COMPLETE_LB:
                    return "GPG_LEADERBOARD_ID_EVENT_TOTAL_COMPLETE";
                case Bellalin.Common.Models.Stats.ScoreboardId.GLOBAL_LB:
                    return "GPG_LEADERBOARD_ID_GLOBAL";
                case Bellalin.Common.Models.Stats.ScoreboardId.TOTAL_COMPLETE_LB:
                    return "GPG_LEADERBOARD_ID_TOTAL_COMPLETE";
                case Bellalin.Common.Models.Stats.ScoreboardId.EVENT_BOSS_KILL_LB:
                    return "GPG_LEADERBOARD_ID_EVENT_BOSS_KILL";
                case Bellalin.Common.Models.Stats.ScoreboardId.EVENT_LEVEL_LB:
                    return "GPG_LEADERBOARD_ID_EVENT_LEVEL";
            }

            return "GPG_LEADERBOARD_ID_" + scoreboard.ToString().ToUpperInvariant();
        }
    }
}
