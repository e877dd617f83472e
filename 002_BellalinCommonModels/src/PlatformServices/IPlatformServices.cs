/*
 * Every service is a read-only property except AdManager, ReviewMaker and IsTablet, which callers
 * may also assign after creation. Calls whose answer depends on the platform or the user, such as
 * whether players may go online or whether extra lives were bought, return nothing and deliver
 * their outcome through the callbacks passed in. The Create methods take the game's own factories,
 * settings and managers as parameters and build the controllers, the profile factory and the
 * session manager from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Bellalin.Common.Models.Achievements;
using Bellalin.Common.Models.Ads;
using Bellalin.Common.Models.Bragging;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Network.Voice;
using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Network.Graphics;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;

namespace Bellalin.Common.Models.PlatformServices
{
	/// <summary>
	/// Everything the game needs from the platform it runs on: its settings, sign-in overlay,
	/// entitlements, leaderboards, achievements, ads, and the factories for profiles, controllers
	/// and sessions.
	/// </summary>
	public interface IPlatformServices
	{
		GameServiceSettings GameServiceSettings { get; }
		IPlatformOverlay PlatformOverlay { get; }
		EntitlementManager EntitlementManager { get; }
		IEventTracker EventTracker { get; }
		IScoreboardService ScoreboardService { get; }
		LocalAnalyticEventRepository AnalyticsRepository { get; }
		ILogFileRepository LogFileRepository { get; }
		IAdManager AdManager { get; set; }
		IReviewMaker ReviewMaker { get; set; }
		bool IsTablet { get; set; }
		/// <summary>
		/// The players' picture textures (engine objects), by network id string.
		/// </summary>
		IDictionary PlayerProfileTextures { get; }
		bool IsPreloaded { get; }
		bool IsBackgroundMusicPlaying { get; }
		/// <summary>
		/// StringId.None when the platform started; otherwise the error to show.
		/// </summary>
		StringId InitializationError { get; }

		void OnGameStart();
		/// <summary>
		/// Takes the brag resolver and scheduler from the caller rather than making them itself.
		/// </summary>
		void SetResolvers(IBragResolver bragResolver, IScheduler scheduler);
		void Update(float elapsedTime);
		bool OnTitleMenuAction(IController controller);
		void OnActiveOnlineGameplayFrameWithMultipleHumans(IPlayerProfile profile);
		/// <summary>
		/// Chooses from the connected controllers the caller passes in.
		/// </summary>
		IController GetDefaultControllerForProfile(IPlayerProfile profile, List<IController> connectedControllers);
		/// <summary>
		/// Returns nothing; one bool for the whole list of players arrives through onResult.
		/// </summary>
		void CheckOnlineAllowed(List<PlayerId> playerIds, Action<bool> onResult);
		void BragToService(BragInfo bragInfo);
		void ShowSocialUI();
		void ShowRatingUI();
		void ShowBuyMoreLivesPlatformPopup(Action onPurchased, Action onCancelled);
		/// <summary>
		/// The three StringIds give the title, message and button texts; messageParams are the
		/// extra values that go with the message text.
		/// </summary>
		void ShowDialog(StringId title, StringId message, StringId ok, params object[] messageParams);
		void MarkAchievementAsComplete(PlayerId profile, AchievementId achievement);
		CultureInfo GetDefaultCulture();
		IEnumerable<IController> CreateControllers(IControllerFactory controllerFactory);
		IPlayerProfileFactory CreatePlayerProfileFactory(IPictureFactory pictureFactory, ISettings settings);
		/// <summary>
		/// Each dependency comes in as a parameter, so the session manager is built from the game's
		/// own factories and managers.
		/// </summary>
		ISessionManager CreateSessionManager(IInputManager inputManager,
			INotificationFactory notificationFactory,
			INetworkMessageFactory networkMessageFactory,
			INotificationManager notificationManager,
			IPictureFactory pictureFactory,
			IPlayerFactory playerFactory,
			IPuzzleModeFactory puzzleModeFactory,
			ISettings settings,
			IVoiceChannelFactory voiceChannelFactory,
			IPresenceFactory presenceFactory);
	}
}
