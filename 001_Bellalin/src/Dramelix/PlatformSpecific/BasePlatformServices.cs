using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Achievements;
using Bellalin.Common.Models.Ads;
using Bellalin.Common.Models.Bragging;
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Graphics;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Network.Voice;
using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Stats;
using Dramelix.PlatformSpecific.Achievements;

namespace Dramelix.PlatformSpecific
{
    /// <summary>
    /// What the platform services of every platform share: the settings, data folders, overlay,
    /// entitlements, event tracker and scoreboard service that the platform's constructor puts in
    /// place, the gamepad controllers, and the session manager. PlatformServicesFactory makes the
    /// platform's class and then gives it its data folders.
    /// </summary>
    public abstract class BasePlatformServices : IPlatformServices, IDisposable
    {
        /// <summary>
        /// The gamepads offered when local multiplayer is available; otherwise only the first.
        /// </summary>
        private const int MaxGamepadCount = 4;

        protected BasePlatformServices(GameServiceSettings gameServiceSettings)
        {
            GameServiceSettings = gameServiceSettings;
            InitializationError = StringId.None;
        }

        #region Properties

        public GameServiceSettings GameServiceSettings { get; private set; }

        public IPlatformOverlay PlatformOverlay { get; protected set; }

        public EntitlementManager EntitlementManager { get; protected set; }

        public IEventTracker EventTracker { get; protected set; }

        /// <summary>
        /// Null until the platform builds one (on Android in CreateSessionManager).
        /// </summary>
        public IScoreboardService ScoreboardService { get; protected set; }

        /// <summary>
        /// Analytic events kept in the persistent data folder; there is no upload address.
        /// </summary>
        public LocalAnalyticEventRepository AnalyticsRepository { get; private set; }

        /// <summary>
        /// Null: no platform keeps log files for the game.
        /// </summary>
        public ILogFileRepository LogFileRepository { get; protected set; }

        public IAdManager AdManager { get; set; }

        public IReviewMaker ReviewMaker { get; set; }

        public bool IsTablet { get; set; }

        /// <summary>
        /// The players' picture textures, by network id string.
        /// </summary>
        public Dictionary<string, Texture2D> PlayerProfileTextures { get; protected set; }

        IDictionary IPlatformServices.PlayerProfileTextures
        {
            get { return PlayerProfileTextures; }
        }

        /// <summary>
        /// True once the data folders are given, which the factory does right after making the
        /// services.
        /// </summary>
        public bool IsPreloaded { get; private set; }

        /// <summary>
        /// False: the platform does not report music of its own playing over the game.
        /// </summary>
        public virtual bool IsBackgroundMusicPlaying
        {
            get { return false; }
        }

        public StringId InitializationError { get; protected set; }

        public string PersistentDataPath { get; private set; }

        public string TemporaryDataPath { get; private set; }

        /// <summary>
        /// Set by CreatePlayerProfileFactory; the session manager and scoreboard service use it.
        /// </summary>
        protected IPlayerProfileFactory PlayerProfileFactory { get; set; }

        protected IBragResolver BragResolver { get; private set; }

        protected IScheduler Scheduler { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Hook for platforms that act when the game view starts; the base has nothing to start.
        /// </summary>
        public virtual void OnGameStart()
        {
        }

        public void SetResolvers(IBragResolver bragResolver, IScheduler scheduler)
        {
            BragResolver = bragResolver;
            Scheduler = scheduler;
        }

        /// <summary>
        /// Ticks the entitlements and the event tracker.
        /// </summary>
        public virtual void Update(float elapsedTime)
        {
            EntitlementManager.Update(elapsedTime);

            ISteamEventTracker eventTracker = EventTracker as ISteamEventTracker;
            if (eventTracker != null)
            {
                eventTracker.Update(elapsedTime);
            }
        }

        /// <summary>
        /// False while the platform's sign-in screen is up: the title's input is not for the game
        /// then.
        /// </summary>
        public virtual bool OnTitleMenuAction(IController controller)
        {
            return !PlatformOverlay.IsUserSigningIn;
        }

        /// <summary>
        /// Hook for platforms that track online play with several humans; the base tracks nothing.
        /// </summary>
        public virtual void OnActiveOnlineGameplayFrameWithMultipleHumans(IPlayerProfile profile)
        {
        }

        /// <summary>
        /// One profile plays on this machine: it uses the host controller, or else the first
        /// connected one. Null when none is connected.
        /// </summary>
        public virtual IController GetDefaultControllerForProfile(IPlayerProfile profile, List<IController> connectedControllers)
        {
            IController result = null;
            foreach (IController controller in connectedControllers)
            {
                if (controller.IsConnected)
                {
                    if (controller.IsHost)
                    {
                        return controller;
                    }

                    if (result == null)
                    {
                        result = controller;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Online play is allowed exactly when the platform offers it.
        /// </summary>
        public virtual void CheckOnlineAllowed(List<PlayerId> playerIds, Action<bool> onResult)
        {
            onResult(GameServiceSettings.OnlineMultiplayerAvailable);
        }

        /// <summary>
        /// Hook for platforms with a service to brag to; the base has none.
        /// </summary>
        public virtual void BragToService(BragInfo bragInfo)
        {
        }

        public abstract void ShowSocialUI();

        public abstract void ShowRatingUI();

        /// <summary>
        /// The base platform has no store of its own to sell lives in, so nothing is bought and
        /// the purchase is reported cancelled.
        /// </summary>
        public virtual void ShowBuyMoreLivesPlatformPopup(Action onPurchased, Action onCancelled)
        {
            onCancelled();
        }

        public abstract void ShowDialog(StringId title, StringId message, StringId ok, params object[] messageParams);

        public abstract void MarkAchievementAsComplete(PlayerId profile, AchievementId achievement);

        /// <summary>
        /// Null: the platform has no language setting of its own, so the system language is used.
        /// </summary>
        public virtual CultureInfo GetDefaultCulture()
        {
            return null;
        }

        /// <summary>
        /// The gamepads "Joy1" to "Joy4" (only "Joy1" without local multiplayer). They have no
        /// connection test, so they count as connected and simply read no input while nothing is
        /// plugged in.
        /// </summary>
        public virtual IEnumerable<IController> CreateControllers(IControllerFactory controllerFactory)
        {
            int gamepadCount = GameServiceSettings.LocalMultiplayerAvailable ? MaxGamepadCount : 1;
            var controllers = new List<IController>(gamepadCount);
            for (int i = 0; i < gamepadCount; i++)
            {
                controllers.Add(controllerFactory.Create(ControllerId.Gamepad1 + i, "Joy" + (i + 1), GameServiceSettings.PlatformType, null, null));
            }

            return controllers;
        }

        public abstract IPlayerProfileFactory CreatePlayerProfileFactory(IPictureFactory pictureFactory, ISettings settings);

        /// <summary>
        /// The session manager plays sessions on this machine. The base has no session transport
        /// of its own, so a network session reports that there is no connectivity. The platform's
        /// scoreboard service, when it has one, also records the players' experience.
        /// </summary>
        public virtual ISessionManager CreateSessionManager(IInputManager inputManager,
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
            Progress.ScoreboardService = ScoreboardService;

            return new SessionManager(settings, inputManager, notificationFactory, notificationManager, PlatformOverlay, playerFactory, PlayerProfileFactory, new NullMicrophone(), new NullNetworkConnectionManager(), networkMessageFactory, null, pictureFactory, puzzleModeFactory, voiceChannelFactory, EntitlementManager);
        }

        /// <summary>
        /// Releases the entitlements and the platform's native resources.
        /// </summary>
        public void Dispose()
        {
            EntitlementManager.Dispose();

            CleanUpNativeResources();
        }

        /// <summary>
        /// Gives the services their data folders; called once by PlatformServicesFactory right
        /// after making them.
        /// </summary>
        internal void Initialize(string persistentDataPath, string temporaryDataPath)
        {
            InitializePaths(persistentDataPath, temporaryDataPath);
            IsPreloaded = true;
        }

        protected virtual void InitializePaths(string persistentDataPath, string temporaryDataPath)
        {
            PersistentDataPath = persistentDataPath;
            TemporaryDataPath = temporaryDataPath;
            AnalyticsRepository = new LocalAnalyticEventRepository(persistentDataPath, string.Empty);
        }

        /// <summary>
        /// Hook for platforms holding native resources; the base holds none.
        /// </summary>
        protected virtual void CleanUpNativeResources()
        {
        }

        #endregion
    }
}
