namespace Bellalin.Common.Models.Settings {
	using Bellalin.Common.Models.Input;
	using Bellalin.Common.Models.Network.Presence;
	using Bellalin.Common.Models.PlatformServices;
	using Bellalin.Common.Models.Reports;
	using Bellalin.Common.Models.Resources;
	using Bellalin.Common.Models.Stats;

	/// <summary>
	/// What the platform the game runs on offers and how the game adapts to it. The platform's
	/// services build one at start; the constructor copies each argument into the property of the
	/// same name, in order. The properties named DynamicallyPlumbed, IsFullscreen, IsInPortraitMode,
	/// CurrentResolution and ScreenManager change while the game runs.
	/// </summary>
	public sealed class GameServiceSettings {
		public GameServiceSettings(
			PlatformServicesType platformServicesType,
			string platformName,
			PlatformType platformType,
			bool multipleProfilesAvailable,
			bool usersCanSwitch,
			bool exitGameAvailable,
			bool canChangeDisplay,
			bool keyboardUsageAvailable,
			bool isTabletOrPhoneWithBuiltInBackButton,
			bool showControllerNames,
			bool showControlsOption,
			bool touchOrMouseUsageAvailable,
			ControllerId linkedTouchController,
			bool localMultiplayerAvailable,
			bool onlineMultiplayerAvailable,
			bool allowPrivatePrivacy,
			bool allowFriendOnlyPrivacy,
			bool preferFriendsOnlyPrivacyOverPrivatePrivacy,
			bool allowRemotePlayerProfileViewing,
			bool allowRemotePlayerVoice,
			bool voiceViaMessages,
			bool smuggleGuestNetworkProfiles,
			bool supportsKeySharing,
			bool supportsReplays,
			bool supportsCameraShaders,
			bool disableNoncriticalParticles,
			bool allowShotAndAfterImageParticlesInMultiplayer,
			bool hideInfinipuzzleModifierLeaderboards,
			bool level30IsPuzzleRace,
			bool isFreeToPlay,
			bool showPressAUIOnEngagementScreen,
			bool alwaysUseVSync,
			bool allowFireworks,
			int minutesPlayedBeforeAskingUserToRateGame,
			PresenceDetailLevel presenceDetailLevel,
			float minSecondsBetweenPresenceChangedCalls,
			float targetAverageSecondsBetweenPresenceChangedCalls,
			bool supportsAchievements,
			bool supportsCutscenes,
			bool supportsUnlockScreens,
			bool supportsAmbience,
			bool showStoryStats,
			bool showMedalsStatsScreen,
			bool useAnalytics,
			bool shouldZoomInMenus,
			AntiAliasingType antiAliasing,
			bool hasFinishedInitialSignInAttemptDynamicallyPlumbed,
			bool showSignInUIOnTitleDynamicallyPlumbed,
			bool showAchievementsDynamicallyPlumbed,
			bool allowLeaderboardsDynamicallyPlumbed,
			bool isFullscreen,
			bool isInPortraitMode,
			float scoreboardCacheTimeInMinutes,
			bool prefetchOtherScoreboardTypes,
			bool supportsLeaderboards,
			bool supportsSignIn,
			bool supportsInAppPurchases,
			ScoreboardType[] scoreboardTypesToDisplay,
			StringId platformSpecificAchievementsText,
			StringId platformSpecificBragButtonText,
			StringId platformSpecificControllerVibrationText,
			bool supportsPlatformAchievementsUI,
			ICrashReporter[] platformSpecificCrashReporters,
			string[] platformSpecificResourcesToPreLoad,
			ScreenResolution[] availableResolutions,
			StringId platformSpecificAchievementsGuideText,
			StringId platformSpecificLeaderboardsGuideText,
			bool supportsPushNotifications,
			bool showAds,
			bool supportsCloudSaves,
			bool supportsRateGamePrompt,
			bool supportsPartyMode,
			float timeBetweenSaves,
			StringId cannotDownloadAssetBundleMessage) {
			this.PlatformServicesType = platformServicesType;
			this.PlatformName = platformName;
			this.PlatformType = platformType;
			this.MultipleProfilesAvailable = multipleProfilesAvailable;
			this.UsersCanSwitch = usersCanSwitch;
			this.ExitGameAvailable = exitGameAvailable;
			this.CanChangeDisplay = canChangeDisplay;
			this.KeyboardUsageAvailable = keyboardUsageAvailable;
			this.IsTabletOrPhoneWithBuiltInBackButton = isTabletOrPhoneWithBuiltInBackButton;
			this.ShowControllerNames = showControllerNames;
			this.ShowControlsOption = showControlsOption;
			this.TouchOrMouseUsageAvailable = touchOrMouseUsageAvailable;
			this.LinkedTouchController = linkedTouchController;
			this.LocalMultiplayerAvailable = localMultiplayerAvailable;
			this.OnlineMultiplayerAvailable = onlineMultiplayerAvailable;
			this.AllowPrivatePrivacy = allowPrivatePrivacy;
			this.AllowFriendOnlyPrivacy = allowFriendOnlyPrivacy;
			this.PreferFriendsOnlyPrivacyOverPrivatePrivacy = preferFriendsOnlyPrivacyOverPrivatePrivacy;
			this.AllowRemotePlayerProfileViewing = allowRemotePlayerProfileViewing;
			this.AllowRemotePlayerVoice = allowRemotePlayerVoice;
			this.VoiceViaMessages = voiceViaMessages;
			this.SmuggleGuestNetworkProfiles = smuggleGuestNetworkProfiles;
			this.SupportsKeySharing = supportsKeySharing;
			this.SupportsReplays = supportsReplays;
			this.SupportsCameraShaders = supportsCameraShaders;
			this.DisableNoncriticalParticles = disableNoncriticalParticles;
			this.AllowShotAndAfterImageParticlesInMultiplayer = allowShotAndAfterImageParticlesInMultiplayer;
			this.HideInfinipuzzleModifierLeaderboards = hideInfinipuzzleModifierLeaderboards;
			this.Level30IsPuzzleRace = level30IsPuzzleRace;
			this.IsFreeToPlay = isFreeToPlay;
			this.ShowPressAUIOnEngagementScreen = showPressAUIOnEngagementScreen;
			this.AlwaysUseVSync = alwaysUseVSync;
			this.AllowFireworks = allowFireworks;
			this.MinutesPlayedBeforeAskingUserToRateGame = minutesPlayedBeforeAskingUserToRateGame;
			this.PresenceDetailLevel = presenceDetailLevel;
			this.MinSecondsBetweenPresenceChangedCalls = minSecondsBetweenPresenceChangedCalls;
			this.TargetAverageSecondsBetweenPresenceChangedCalls = targetAverageSecondsBetweenPresenceChangedCalls;
			this.SupportsAchievements = supportsAchievements;
			this.SupportsCutscenes = supportsCutscenes;
			this.SupportsUnlockScreens = supportsUnlockScreens;
			this.SupportsAmbience = supportsAmbience;
			this.ShowStoryStats = showStoryStats;
			this.ShowMedalsStatsScreen = showMedalsStatsScreen;
			this.UseAnalytics = useAnalytics;
			this.ShouldZoomInMenus = shouldZoomInMenus;
			this.AntiAliasing = antiAliasing;
			this.ShowSignInUIOnTitleDynamicallyPlumbed = showSignInUIOnTitleDynamicallyPlumbed;
			this.HasFinishedInitialSignInAttemptDynamicallyPlumbed = hasFinishedInitialSignInAttemptDynamicallyPlumbed;
			this.ShowAchievementsDynamicallyPlumbed = showAchievementsDynamicallyPlumbed;
			this.AllowLeaderboardsDynamicallyPlumbed = allowLeaderboardsDynamicallyPlumbed;
			this.IsFullscreen = isFullscreen;
			this.IsInPortraitMode = isInPortraitMode;
			this.ScoreboardCacheTimeInMinutes = scoreboardCacheTimeInMinutes;
			this.PrefetchOtherScoreboardTypes = prefetchOtherScoreboardTypes;
			this.SupportsLeaderboards = supportsLeaderboards;
			this.SupportsSignIn = supportsSignIn;
			this.SupportsInAppPurchases = supportsInAppPurchases;
			this.ScoreboardTypesToDisplay = scoreboardTypesToDisplay;
			this.PlatformSpecificAchievementsText = platformSpecificAchievementsText;
			this.PlatformSpecificBragButtonText = platformSpecificBragButtonText;
			this.PlatformSpecificControllerVibrationText = platformSpecificControllerVibrationText;
			this.SupportsPlatformAchievementsUI = supportsPlatformAchievementsUI;
			this.PlatformSpecificCrashReporters = platformSpecificCrashReporters;
			this.PlatformSpecificResourcesToPreLoad = platformSpecificResourcesToPreLoad;
			this.AvailableResolutions = availableResolutions;
			this.PlatformSpecificAchievementsGuideText = platformSpecificAchievementsGuideText;
			this.PlatformSpecificLeaderboardsGuideText = platformSpecificLeaderboardsGuideText;
			this.SupportsPushNotifications = supportsPushNotifications;
			this.ShowAds = showAds;
			this.SupportsCloudSaves = supportsCloudSaves;
			this.SupportsRateGamePrompt = supportsRateGamePrompt;
			this.SupportsPartyMode = supportsPartyMode;
			this.TimeBetweenSaves = timeBetweenSaves;
			this.CannotDownloadAssetBundleMessage = cannotDownloadAssetBundleMessage;
			this.PlatformSpecificPortuguese = StringId.Null;
		}

		/// <summary>The online service the platform signs in to.</summary>
		public PlatformServicesType PlatformServicesType { get; private set; }

		/// <summary>The platform's name, as written in logs.</summary>
		public string PlatformName { get; private set; }

		/// <summary>The platform, which picks button glyphs and store texts.</summary>
		public PlatformType PlatformType { get; private set; }

		/// <summary>Several local profiles can be signed in at once.</summary>
		public bool MultipleProfilesAvailable { get; private set; }

		/// <summary>The signed-in user can be changed from the title.</summary>
		public bool UsersCanSwitch { get; private set; }

		/// <summary>The title offers an exit option.</summary>
		public bool ExitGameAvailable { get; private set; }

		/// <summary>Full screen, resolution and vsync can be changed in the options.</summary>
		public bool CanChangeDisplay { get; private set; }

		/// <summary>A keyboard controller is added.</summary>
		public bool KeyboardUsageAvailable { get; private set; }

		/// <summary>The device has its own back button.</summary>
		public bool IsTabletOrPhoneWithBuiltInBackButton { get; private set; }

		/// <summary>Controllers are listed by name in the options.</summary>
		public bool ShowControllerNames { get; private set; }

		/// <summary>The options offer the controls screen.</summary>
		public bool ShowControlsOption { get; private set; }

		/// <summary>A touch (or mouse) controller is added.</summary>
		public bool TouchOrMouseUsageAvailable { get; private set; }

		/// <summary>The controller that touch input acts for, or None.</summary>
		public ControllerId LinkedTouchController { get; private set; }

		/// <summary>Several players can play on this machine.</summary>
		public bool LocalMultiplayerAvailable { get; private set; }

		/// <summary>Online matches can be played.</summary>
		public bool OnlineMultiplayerAvailable { get; private set; }

		/// <summary>Online lobbies can be private.</summary>
		public bool AllowPrivatePrivacy { get; private set; }

		/// <summary>Online lobbies can be for friends only.</summary>
		public bool AllowFriendOnlyPrivacy { get; private set; }

		/// <summary>Friends-only is offered in place of private.</summary>
		public bool PreferFriendsOnlyPrivacyOverPrivatePrivacy { get; private set; }

		/// <summary>Remote players' platform profiles can be opened.</summary>
		public bool AllowRemotePlayerProfileViewing { get; private set; }

		/// <summary>Remote players can be heard.</summary>
		public bool AllowRemotePlayerVoice { get; private set; }

		/// <summary>Voice travels inside game messages rather than a platform channel.</summary>
		public bool VoiceViaMessages { get; private set; }

		/// <summary>Guest profiles are sent along with their host's profile.</summary>
		public bool SmuggleGuestNetworkProfiles { get; private set; }

		/// <summary>Game keys can be given to friends.</summary>
		public bool SupportsKeySharing { get; private set; }

		/// <summary>Matches can be recorded and replayed.</summary>
		public bool SupportsReplays { get; private set; }

		/// <summary>Camera shader effects are used.</summary>
		public bool SupportsCameraShaders { get; private set; }

		/// <summary>Decorative particles are left out.</summary>
		public bool DisableNoncriticalParticles { get; private set; }

		/// <summary>Shot and after-image particles are shown in multiplayer.</summary>
		public bool AllowShotAndAfterImageParticlesInMultiplayer { get; private set; }

		/// <summary>Infinipuzzle modifier leaderboards are hidden.</summary>
		public bool HideInfinipuzzleModifierLeaderboards { get; private set; }

		/// <summary>Level 30 is played as a puzzle race.</summary>
		public bool Level30IsPuzzleRace { get; private set; }

		/// <summary>The game is free to play, with limited lives and purchases.</summary>
		public bool IsFreeToPlay { get; private set; }

		/// <summary>The engagement screen asks for the select button.</summary>
		public bool ShowPressAUIOnEngagementScreen { get; private set; }

		/// <summary>Vsync is always on.</summary>
		public bool AlwaysUseVSync { get; private set; }

		/// <summary>Victory fireworks are shown.</summary>
		public bool AllowFireworks { get; private set; }

		/// <summary>Minutes of play before the player is asked to rate the game.</summary>
		public int MinutesPlayedBeforeAskingUserToRateGame { get; private set; }

		/// <summary>How much the platform is told about what the player is doing.</summary>
		public PresenceDetailLevel PresenceDetailLevel { get; private set; }

		/// <summary>The shortest gap between two presence updates.</summary>
		public float MinSecondsBetweenPresenceChangedCalls { get; private set; }

		/// <summary>The average gap aimed at between presence updates.</summary>
		public float TargetAverageSecondsBetweenPresenceChangedCalls { get; private set; }

		/// <summary>The platform has achievements.</summary>
		public bool SupportsAchievements { get; private set; }

		/// <summary>Story cutscenes are played.</summary>
		public bool SupportsCutscenes { get; private set; }

		/// <summary>Unlocks are announced with their own screens.</summary>
		public bool SupportsUnlockScreens { get; private set; }

		/// <summary>Ambient sound plays under the music.</summary>
		public bool SupportsAmbience { get; private set; }

		/// <summary>The stats screen shows story stats.</summary>
		public bool ShowStoryStats { get; private set; }

		/// <summary>The stats screen shows medals.</summary>
		public bool ShowMedalsStatsScreen { get; private set; }

		/// <summary>Analytics events are recorded and uploaded.</summary>
		public bool UseAnalytics { get; private set; }

		/// <summary>Menus are shown zoomed in (small screens).</summary>
		public bool ShouldZoomInMenus { get; private set; }

		/// <summary>The anti-aliasing rendered with.</summary>
		public AntiAliasingType AntiAliasing { get; private set; }

		/// <summary>The title shows the sign-in option; updated while running.</summary>
		public bool ShowSignInUIOnTitleDynamicallyPlumbed { get; set; }

		/// <summary>The first sign-in attempt has ended; updated while running.</summary>
		public bool HasFinishedInitialSignInAttemptDynamicallyPlumbed { get; set; }

		/// <summary>The achievements option is shown; updated while running from the sign-in state.</summary>
		public bool ShowAchievementsDynamicallyPlumbed { get; set; }

		/// <summary>The leaderboards are offered; updated while running from the sign-in state.</summary>
		public bool AllowLeaderboardsDynamicallyPlumbed { get; set; }

		/// <summary>The game runs full screen; changed from the options.</summary>
		public bool IsFullscreen { get; set; }

		/// <summary>The screen is held upright; refreshed every frame.</summary>
		public bool IsInPortraitMode { get; set; }

		/// <summary>How long fetched scoreboards are kept.</summary>
		public float ScoreboardCacheTimeInMinutes { get; private set; }

		/// <summary>The other scoreboard types are fetched along with the one shown.</summary>
		public bool PrefetchOtherScoreboardTypes { get; private set; }

		/// <summary>The platform has leaderboards.</summary>
		public bool SupportsLeaderboards { get; private set; }

		/// <summary>The player can sign in to the platform's service.</summary>
		public bool SupportsSignIn { get; private set; }

		/// <summary>Products can be bought in the game.</summary>
		public bool SupportsInAppPurchases { get; private set; }

		/// <summary>The scoreboard types shown, in order.</summary>
		public ScoreboardType[] ScoreboardTypesToDisplay { get; private set; }

		/// <summary>The name of the platform's achievements option.</summary>
		public StringId PlatformSpecificAchievementsText { get; private set; }

		/// <summary>The text of the brag (share) button.</summary>
		public StringId PlatformSpecificBragButtonText { get; private set; }

		/// <summary>The name of the controller vibration option.</summary>
		public StringId PlatformSpecificControllerVibrationText { get; private set; }

		/// <summary>The platform shows achievements in its own screen.</summary>
		public bool SupportsPlatformAchievementsUI { get; private set; }

		/// <summary>The platform's crash reporters, or null.</summary>
		public ICrashReporter[] PlatformSpecificCrashReporters { get; private set; }

		/// <summary>Resources loaded at start on this platform, or null.</summary>
		public string[] PlatformSpecificResourcesToPreLoad { get; private set; }

		/// <summary>The resolutions offered in the options, or null.</summary>
		public ScreenResolution[] AvailableResolutions { get; private set; }

		/// <summary>Help text on the platform's achievements.</summary>
		public StringId PlatformSpecificAchievementsGuideText { get; private set; }

		/// <summary>Help text on the platform's leaderboards.</summary>
		public StringId PlatformSpecificLeaderboardsGuideText { get; private set; }

		/// <summary>The platform delivers notifications to the game.</summary>
		public bool SupportsPushNotifications { get; private set; }

		/// <summary>Ads are shown between matches.</summary>
		public bool ShowAds { get; private set; }

		/// <summary>Saves are kept by the platform's service.</summary>
		public bool SupportsCloudSaves { get; private set; }

		/// <summary>The player can be asked to rate the game.</summary>
		public bool SupportsRateGamePrompt { get; private set; }

		/// <summary>The party mode edition is offered.</summary>
		public bool SupportsPartyMode { get; private set; }

		/// <summary>Seconds between automatic saves; 0 saves at once.</summary>
		public float TimeBetweenSaves { get; private set; }

		/// <summary>The message shown when downloadable content cannot be fetched.</summary>
		public StringId CannotDownloadAssetBundleMessage { get; private set; }

		/// <summary>The platform's own name for Portuguese, or StringId.Null to use the usual one.</summary>
		public StringId PlatformSpecificPortuguese { get; set; }

		/// <summary>The resolution chosen in the options.</summary>
		public ScreenResolution CurrentResolution { get; set; }

		/// <summary>The engine's screen, set at start.</summary>
		public IScreenManager ScreenManager { get; set; }
	}
}
