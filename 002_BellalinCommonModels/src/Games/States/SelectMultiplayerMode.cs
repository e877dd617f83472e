/*
 * Implements menu game states for starting multiplayer play, along with a lives-purchase overlay
 * and a key-giving menu. SelectMultiplayerMode builds its menu from commands. Online choices first
 * ask the platform for permission, behind an input lock that OnUpdate counts down. They then open
 * a lobby or matchmaking session through versus.SessionManager and push a Configuring, Playing or
 * WaitingOnSession state, depending on the current session state. Before any session is created,
 * EnsureModeIsLegal writes the chosen mode and its limit settings into the shared ISettings.
 * SelectHostMultiplayer reuses these helpers with host-only options. PlayerOutOfLives routes input
 * to purchase or cancel flows that end at a confirm state, a dismiss request or app quit.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Persistence;

namespace Bellalin.Common.Models.Games.States
{
	#region Options

	public class SelectMultiplayerMode : MenuGameStateBase
	{
		#region Private Constants

		/// <summary>
		/// Seconds that menu input stays locked after an online-permission request is sent. The
		/// lock is cleared early only when permission is denied.
		/// </summary>
		private const float DefaultInputLockTimeForOnlineCheckAPICallback = 2.0f;

		#endregion

		#region Private Fields

		private readonly ISettings settings;
		private readonly IVersus versus;
		private readonly IPlatformServices platformServices;
		private readonly IPlayerProfileManager profileManager;
		/// <summary>
		/// Remaining lock in seconds. Any value above 0 makes the online-check methods return at
		/// once. OnUpdate subtracts without clamping, so the value goes negative while idle.
		/// </summary>
		private float timeUntilInputUnlocked;
		/// <summary>
		/// Set by back navigation and by local lobby creation, so that a permission callback
		/// arriving later does not open an online lobby. Every callback clears it again.
		/// </summary>
		private bool networkLobbyCreationCancelled;
		/// <summary>
		/// When true, EnsureModeIsLegal forces ModeType.PuzzleRace and enables the daily modifier
		/// on MatchModesAvailable[6].
		/// </summary>
		private bool modifierOfTheDay;
		/// <summary>
		/// Privacy requested by the last online-lobby choice. CreateSession only distinguishes
		/// Public from everything else.
		/// </summary>
		private SessionPrivacy sessionPrivacy;

		#endregion

		#region Constructors

		/// <summary>
		/// Passes GameStateType.SelectMultiplayerMode to the protected overload, which lets
		/// subclasses supply their own state type.
		/// </summary>
		public SelectMultiplayerMode(IVersus versus, IController hostController, ISettings settings, ISoundPlayer soundPlayer, IPlatformServices platformServices, IPlayerProfileManager profileManager)
			: this(GameStateType.SelectMultiplayerMode, versus, hostController, settings, soundPlayer, platformServices, profileManager)
		{
		}

		protected SelectMultiplayerMode(GameStateType gameStateType, IVersus versus, IController hostController, ISettings settings, ISoundPlayer soundPlayer, IPlatformServices platformServices, IPlayerProfileManager profileManager)
			: base(gameStateType, hostController, soundPlayer, settings.GameServiceSettings.PlatformServicesType, StringId.GameState_MenuView_Title_Blank)
		{
			this.settings = settings;
			this.versus = versus;
			this.platformServices = platformServices;
			this.profileManager = profileManager;
			timeUntilInputUnlocked = 0;
			SuppressBackOnTouch = true;
			networkLobbyCreationCancelled = false;
			modifierOfTheDay = false;
			sessionPrivacy = SessionPrivacy.Public;
		}

		#endregion

		#region Overrides

		public override Music? Music
		{
			get { return Sounds.Music.Title; }
		}
		public override AttractModeType AttractModeType
		{
			get { return AttractModeType.Title; }
		}

		public override void OnUpdate(ref float elapsedTime)
		{
			base.OnUpdate(ref elapsedTime);
			// Counts the permission-check lock down by the frame time.
			timeUntilInputUnlocked -= elapsedTime;
		}

		public override bool OnInput(IController controller, ActionType inputType)
		{
			// Lets platform services veto the action. Returning false leaves the input unhandled
			// and skips the base menu handling.
			if (!platformServices.OnTitleMenuAction(controller))
			{
				return false;
			}
			return base.OnInput(controller, inputType);
		}

		public override void Enter(IGameState previousGameState)
		{
			base.Enter(previousGameState);
			// Turns off the daily modifier on entry 6, which a modifier-of-the-day lobby enables,
			// so a later match does not inherit it.
			settings.MatchModesAvailable[6].MatchLimitSetting.ConfigurationModifierSettings.IsDailyModifierEnabled = false;

			if (versus != null)
			{
				versus.XOffset = 0;
				versus.ClearMatch();
			}
			Versus.HideAvatars();
			Versus.CanShowFireworks = false;

			// Resets per-visit state so that a lock, cancel flag or privacy left from an earlier
			// visit cannot block or redirect the next choice.
			timeUntilInputUnlocked = 0;
			networkLobbyCreationCancelled = false;
			modifierOfTheDay = false;
			sessionPrivacy = SessionPrivacy.Public;
		}

		protected override ICommand[] GetOptions()
		{
			// Only the label of the local-lobby option varies. Both variants run
			// TryCreateLocalLobby.
			StringId createLocalLobby = settings.GameServiceSettings.LocalMultiplayerAvailable ? StringId.MultiplayerLocal : StringId.LocalHost;

			return new ICommand[]
			{
				new ControllerCommand(StringId.QuickMatch,
						(c) =>
						{
							CheckOnlinePermissionsAndPossiblyExecuteQuickMatch(c);
						},
						(c) =>
						{
							return CommandState.Enabled;
						}),

				new ControllerCommand(StringId.HostOnlineMatch,
						GoToHostMultiplayer,
						(c) =>
						{
							return CommandState.Enabled;
						}),

				new ControllerCommand(createLocalLobby,
						(c) =>
						{
							TryCreateLocalLobby(c);
						},
						(c) =>
						{
							return CommandState.Enabled;
						}),

				new ControllerCommand(StringId.GiveSteamKey,
				                      GiveSteamkey,
				                      (c) =>
				                      {
										  // Both the profile entitlement and the service setting
										  // must allow key sharing. Otherwise the option is
										  // hidden, not disabled.
										  if (profileManager.PrimaryProfile.Entitlement.CanGiveSteamKeys == FeatureAvailability.Unlocked && settings.GameServiceSettings.SupportsKeySharing)
				                             {
				                             return CommandState.Enabled;
				                             }
										  return CommandState.Hidden;
				                      }),


				GetBack(),
			};
		}

		protected override ICommand GetBack()
		{
			// Back runs through TryNavigateBack so that any permission callback still pending is
			// cancelled.
			return new SimpleCommand(StringId.GoBack, TryNavigateBack, () => CommandState.Enabled);
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// True if either private or friends-only privacy is allowed. The host menu uses it to show
		/// or hide its friends-only option.
		/// </summary>
		protected bool AllowPrivateMatch()
		{
			return settings.GameServiceSettings.AllowPrivatePrivacy || settings.GameServiceSettings.AllowFriendOnlyPrivacy;
		}

		/// <summary>
		/// Sets the lock to 2 seconds, then asks the platform about every active player. If allowed
		/// and not cancelled, matchmaking starts and the lock simply runs out. If denied, the lock
		/// is cleared immediately so the player can retry. For example, a press at t=0 ignores any
		/// further press until t=2.
		/// </summary>
		protected void CheckOnlinePermissionsAndPossiblyExecuteQuickMatch(IController hostController)
		{
			if (timeUntilInputUnlocked > 0)
			{
				return;
			}
			timeUntilInputUnlocked = DefaultInputLockTimeForOnlineCheckAPICallback;
			platformServices.CheckOnlineAllowed(GetActivePlayerIds(), delegate(bool allowed)
			{
				if (allowed)
				{
					if (!networkLobbyCreationCancelled)
					{
						QuickMatch(hostController);
					}
				}
				else
				{
					timeUntilInputUnlocked = 0;
				}
				networkLobbyCreationCancelled = false;
			});
		}

		/// <summary>
		/// Same lock and callback flow as quick match. When allowed, the requested privacy is
		/// stored and an online lobby is created.
		/// </summary>
		protected void CheckOnlinePermissionsAndPossiblyExecuteOnlineLobby(IController hostController, SessionPrivacy sessionPrivacy)
		{
			if (timeUntilInputUnlocked > 0)
			{
				return;
			}
			timeUntilInputUnlocked = DefaultInputLockTimeForOnlineCheckAPICallback;
			platformServices.CheckOnlineAllowed(GetActivePlayerIds(), delegate(bool allowed)
			{
				if (allowed)
				{
					if (!networkLobbyCreationCancelled)
					{
						// The parameter shadows the field, so this assignment copies it into the
						// field that CreateSession reads.
						this.sessionPrivacy = sessionPrivacy;
						CreateLobby(hostController, true);
					}
				}
				else
				{
					timeUntilInputUnlocked = 0;
				}
				networkLobbyCreationCancelled = false;
			});
		}

		protected void CreateModifierOfTheDayLobby(IController hostController)
		{
			// Checks the lock before setting modifierOfTheDay, so a press ignored by the lock
			// leaves the flag untouched. After a denied check, the flag stays true until Enter or
			// back resets it.
			if (timeUntilInputUnlocked > 0)
			{
				return;
			}
			modifierOfTheDay = true;
			CheckOnlinePermissionsAndPossiblyExecuteOnlineLobby(hostController, SessionPrivacy.Public);
		}

		protected void TryNavigateBack()
		{
			// Flags any outstanding permission callback as cancelled before leaving, and clears
			// the online-choice state.
			networkLobbyCreationCancelled = true;
			modifierOfTheDay = false;
			sessionPrivacy = SessionPrivacy.Public;
			NavigateBack();
		}
		#endregion

		#region Private Methods

		private void GoToHostMultiplayer(IController hostController)
		{
			// Pushes the host submenu, handing it the same dependencies this state holds.
			NavigateTo(new SelectHostMultiplayer(versus, hostController, settings, SoundPlayer, platformServices, profileManager), GameStateChangeType.Push);
		}

		private void TryCreateLocalLobby(IController hostController)
		{
			// Marks pending online checks as cancelled so that only the local lobby is created.
			networkLobbyCreationCancelled = true;
			CreateLobby(hostController, false);
		}

		/// <summary>
		/// For local play, the mode is fixed and a local session is created immediately. Then, if
		/// the session is in lobby, the Configuring state is pushed. If it is in game, a match is
		/// created and the Playing state is pushed. Otherwise, a WaitingOnSession state is pushed
		/// and session creation is deferred to its ready action. For online play, EnsureModeIsLegal
		/// runs inside CreateSession.
		/// </summary>
		private void CreateLobby(IController hostController, bool online)
		{
			if (!online)
			{
				EnsureModeIsLegal(online);
				versus.SessionManager.CreateLocalSession(hostController);
			}

			if (versus.SessionManager.CurrentSession != null && SessionState.InLobby == versus.SessionManager.CurrentSession.SessionState)
			{
				// For local play, CreateSession does nothing, so only online play creates a
				// network session here.
				CreateSession(hostController, online);
				NavigateTo(versus.CreateGameState(GameStateType.Configuring, hostController), GameStateChangeType.Push);
				return;
			}

			if (versus.SessionManager.CurrentSession != null && SessionState.InGame == versus.SessionManager.CurrentSession.SessionState)
			{
				CreateSession(hostController, online);
				versus.CreateMatch();
				NavigateTo(versus.CreateGameState(GameStateType.Playing, hostController), GameStateChangeType.Push);
				return;
			}

			// The result is used without a null check, so CreateGameState must return a
			// WaitingOnSession for this type.
			WaitingOnSession waitingState = versus.CreateGameState(GameStateType.WaitingOnSession, hostController) as WaitingOnSession;
			waitingState.OnReadyAction = delegate { CreateSession(hostController, online); };
			NavigateTo(waitingState, GameStateChangeType.Push);
		}

		/// <summary>
		/// Does work only for online play. A Public request stays public. Any other request picks
		/// friends-only when it is allowed and preferred, else private when allowed, else
		/// friends-only when allowed, else public. For example, requesting FriendsOnly with Prefer
		/// false and AllowPrivate true yields Private.
		/// </summary>
		private void CreateSession(IController hostController, bool online)
		{
			if (online)
			{
				EnsureModeIsLegal(online);

				SessionPrivacy defaultPrivacy = SessionPrivacy.Public;
				if (sessionPrivacy != SessionPrivacy.Public)
				{
					if (settings.GameServiceSettings.AllowFriendOnlyPrivacy && settings.GameServiceSettings.PreferFriendsOnlyPrivacyOverPrivatePrivacy)
					{
						defaultPrivacy = SessionPrivacy.FriendsOnly;
					}
					else if (settings.GameServiceSettings.AllowPrivatePrivacy)
					{
						defaultPrivacy = SessionPrivacy.Private;
					}
					else if (settings.GameServiceSettings.AllowFriendOnlyPrivacy)
					{
						defaultPrivacy = SessionPrivacy.FriendsOnly;
					}
				}

				versus.SessionManager.CreateNetworkSession(hostController, defaultPrivacy);
			}
		}

		private void QuickMatch(IController hostController)
		{
			WaitingOnSession waitingState = versus.CreateGameState(GameStateType.WaitingOnSession, hostController) as WaitingOnSession;
			// Mode setup and the matchmaking connection are deferred until the waiting state
			// reports that it is ready.
			waitingState.OnReadyAction = delegate
			{
				EnsureModeIsLegal(true);
				versus.SessionManager.ConnectToMatchmakingSession(hostController);
			};

			NavigateTo(waitingState, GameStateChangeType.Push);
		}

		/// <summary>
		/// Collects the player ID of every profile, then appends the primary profile's ID if none
		/// matched. Duplicates among the profiles are kept.
		/// </summary>
		private List<PlayerId> GetActivePlayerIds()
		{
			List<PlayerId> activePlayerIds = new List<PlayerId>();

			bool containsSelf = false;
			foreach (IPlayerProfile profile in profileManager.Profiles)
			{
				activePlayerIds.Add(profile.PlayerId);
				if (profile.PlayerId == profileManager.PrimaryProfile.PlayerId)
				{
					containsSelf = true;
				}
			}
			if (!containsSelf)
			{
				activePlayerIds.Add(profileManager.PrimaryProfile.PlayerId);
			}
			return activePlayerIds;
		}

		private void EnsureModeIsLegal(bool online)
		{
			IPlayerProfile primaryProfile = profileManager.PrimaryProfile;
			// The modifier-of-the-day lobby always requests PuzzleRace. Otherwise the primary
			// profile's default mode is used.
			ModeType selectedModeType = modifierOfTheDay ? ModeType.PuzzleRace : primaryProfile.MultiplayerSettings.DefaultModeType;
			ModeType? legalModeType = null;
			// The online list is used for network sessions and the general multiplayer list for
			// local ones. The chosen list must be non-empty for the fallback below.
			ModeType[] legalOnlineModes = online ? settings.OnlineMultiPlayerModes : settings.MultiPlayerModes;
			for (int i = 0; i < legalOnlineModes.Length; i++)
			{
				if (legalOnlineModes[i] == selectedModeType)
				{
					legalModeType = selectedModeType;
					break;
				}
			}
			if (!legalModeType.HasValue)
			{
				// A mode that is not allowed falls back to the first entry of the list.
				legalModeType = legalOnlineModes[0];
			}
			// Hands each profile's per-mode settings, together with the limit settings of
			// available entries 0, 4, 6 and 9, to LimitSettings.UpdateMatchModeLimitSettings
			// before the active mode entry is chosen.
			LimitSettings.UpdateMatchModeLimitSettings(primaryProfile.FreeplaySettings, settings.MatchModesAvailable[0].MatchLimitSetting);
			LimitSettings.UpdateMatchModeLimitSettings(primaryProfile.EliminationSettings, settings.MatchModesAvailable[4].MatchLimitSetting);
			LimitSettings.UpdateMatchModeLimitSettings(primaryProfile.PuzzleRaceSettings, settings.MatchModesAvailable[6].MatchLimitSetting);
			LimitSettings.UpdateMatchModeLimitSettings(primaryProfile.TugOfWarSettings, settings.MatchModesAvailable[9].MatchLimitSetting);

			if (modifierOfTheDay)
			{
				ConfigurationModifierSettings modifier = settings.MatchModesAvailable[6].MatchLimitSetting.ConfigurationModifierSettings;
				modifier.IsDailyModifierEnabled = true;
				modifier.UpdateToDailyModifier();
			}
			// The mode enum value is used directly as an index into MatchModesAvailable, so that
			// array must be ordered by ModeType values.
			settings.MatchModeSettings = settings.MatchModesAvailable[(int)legalModeType.Value];
			settings.MatchPlayerSettings.OnlineSession = online;
			if (settings.ExpoSettings.MakePlayerRobotWhenIdleTooLong)
			{
				// Idle players revert to robots only when the expo setting is on and the match
				// allows more than one player.
				settings.LocalPlayerSettings.ShouldRevertToRobot = settings.MatchPlayerSettings.MaxPlayers > 1;
			}
			// Every call starts the match with a new PuzzleSettings instance.
			settings.PuzzleSettings = new PuzzleSettings();
		}

		private void GiveSteamkey(IController argument)
		{
			// Pushes the key menu as a non-overlay state that shares this menu's foreground.
			NavigateTo(new GenerateKeyMenu(SoundPlayer, profileManager.PrimaryProfile, argument, ForegroundType, false), GameStateChangeType.Push);
		}
		#endregion
	}

#endregion

	/// <summary>
	/// Host submenu that inherits the lock, cancel and back behaviour of SelectMultiplayerMode and
	/// offers public, friends-only and modifier-of-the-day lobbies.
	/// </summary>
	public class SelectHostMultiplayer : SelectMultiplayerMode
	{
		public SelectHostMultiplayer(IVersus versus, IController hostController,
			ISettings settings, ISoundPlayer soundPlayer, IPlatformServices platformServices, IPlayerProfileManager profileManager) :
			base(GameStateType.SelectHostMultiplayer, versus, hostController, settings, soundPlayer, platformServices, profileManager)
		{
		}

		protected override ICommand[] GetOptions()
		{
			return new ICommand[]
			{
				new ControllerCommand(StringId.CreatePublicMatch,
						(c) =>
						{
							CheckOnlinePermissionsAndPossiblyExecuteOnlineLobby(c, SessionPrivacy.Public);
						},
						(c) =>
						{
							return CommandState.Enabled;
						}),

				new ControllerCommand(StringId.CreateOnlineGame,
						(c) =>
						{
							CheckOnlinePermissionsAndPossiblyExecuteOnlineLobby(c, SessionPrivacy.FriendsOnly);
						},
						(c) =>
						{
							// Hidden unless some non-public privacy is allowed. CreateSession then
							// maps the FriendsOnly request to whichever privacy the settings
							// allow.
							return AllowPrivateMatch() ? CommandState.Enabled : CommandState.Hidden;
						}),
				new ControllerCommand(StringId.ModifierOfTheDay,
						(c) =>
						{
							CreateModifierOfTheDayLobby(c);
						},
						(c) =>
						{
							return CommandState.Enabled;
						}),

				GetBack(),
			};
		}
	}

	/// <summary>
	/// Overlay state offering more lives. Select opens the platform purchase popup, while close
	/// cancels and leads to a confirm state, a dismiss request or app quit.
	/// </summary>
	public class PlayerOutOfLives : GameStateBase
	{
		#region Public Enums

		public enum UpsellReason
		{
			Unknown = 0,
			OutOfMultiplayerGames,
			LocalGuestJoined,
			AchievementUnlocked,
			ViralPackStarted,
			MultiplayerLocked,
			ArcadeTimeOut,
			ChangeCharacter,
			StoryModeComplete,
		};

		#endregion

		#region Private Fields

		private IVersus versus;
		private IPlayerProfile profile;
		private IController hostController;
		/// <summary>
		/// Checked against the profile entitlement on cancel. When it returns true, cancelling
		/// leads to the confirm state instead of dismissing.
		/// </summary>
		private Func<Entitlement, bool> isValidUpgrade;
		/// <summary>
		/// Used for navigation only when ConfirmState is null.
		/// </summary>
		private GameStateChangeRequest? onUpgrade;
		/// <summary>
		/// When null, cancelling an invalid upgrade quits the application through App.
		/// </summary>
		private GameStateChangeRequest? onDismiss;
		private IPlatformServices platformServices;
		/// <summary>
		/// Seconds of input ignored after Enter, set to 0.5 each time the state is entered.
		/// </summary>
		private float delayOnInput;
		private ISoundPlayer soundPlayer;

		#endregion

		#region Constructors

		public PlayerOutOfLives(ISoundPlayer soundPlayer, IVersus versus, IPlayerProfile profile, IController hostController,
			Func<Entitlement, bool> isValidUpgrade,  GameStateChangeRequest? onUpgrade, GameStateChangeRequest? onDismiss, IPlatformServices platformServices,
			StringId title, StringId description, StringId cancel, StringId upgrade, bool showUpgradingText, IGameState confirmState)
			: base(GameStateType.PlayerOutOfLives)
		{
			this.soundPlayer = soundPlayer;
			this.versus = versus;
			this.profile = profile;
			this.hostController = hostController;
			this.isValidUpgrade = isValidUpgrade;
			this.onUpgrade = onUpgrade;
			this.onDismiss = onDismiss;
			this.platformServices = platformServices;

			Title = title;
			Description = description;
			CancelText = cancel;
			BuyMoreLivesText = upgrade;
			WatchAdForMoreLivesText = StringId.AdForMoreLives;
			SkuName = profile.Entitlement.Name;
			IsRootState = false;
			ShowUpgradingText = showUpgradingText;
			ConfirmState = confirmState;
		}

		#endregion

		#region Public Properties

		public bool ShowUpgradingText { get; private set; }

		public StringId Title { get; private set; }
		public IStringDescription Subheader { get; set; }
		public StringId Description { get; private set; }
		public StringId CancelText { get; private set; }
		public StringId BuyMoreLivesText { get; private set; }
		public StringId SkuName { get; private set; }
		public StringId WatchAdForMoreLivesText { get; private set; }

		public override bool IsOverlay
		{
			get { return true; }
		}
		public bool IsRootState { get; set; }
		public IApplication App { get; set; }
		public IGameState ConfirmState { get; set; }
		public IPlatformOverlay PlatformOverlay { get; set; }
		public ISettings Settings { get; set; }

		/// <summary>
		/// Settings are offered only once a platform overlay has been assigned.
		/// </summary>
		public bool ShowSettings { get { return PlatformOverlay != null; } }

		public override bool IsGui
		{
			get { return true; }
		}

		public override ForegroundType? ForegroundType
		{
			get
			{
				// A root state shows no foreground. Otherwise it mirrors the current foreground of
				// versus.
				return IsRootState ? Games.ForegroundType.None : versus.CurrentForeground;
			}
		}

		public bool IsMultiplayer
		{
			get { return false; }
		}
		public PlatformServicesType PlatformServiceType
		{
			get { return profile.PlatformServicesType; }
		}
		public PlatformType PlatformType
		{
			get { return hostController.PlatformInputType; }
		}
		public PlayerId PlayerId
		{
			get { return profile.PlayerId; }
		}
		public LivesManager LivesManager
		{
			get { return profile.LivesManager; }
		}
		#endregion

		#region Overrides

		public override void Enter(IGameState previousGameState)
		{
			delayOnInput = .5f;
			base.Enter(previousGameState);
		}

		public override void OnUpdate(ref float elapsedTime)
		{
			// Keeps the paused match updating while this overlay is open.
			if (versus.Match != null)
			{				
				versus.Match.UpdateWhenPaused(elapsedTime);
			}
			if (delayOnInput > 0)
			{
				delayOnInput -= elapsedTime;
			}
			// Called every frame with a 5-second duration while this state is active.
			LivesManager.ShowOnScreen(TimeSpan.FromSeconds(5));
		}

		public override bool OnInput(IController controller, ActionType inputType)
		{
			// During the entry delay, all input is reported as unhandled.
			if (delayOnInput > 0)
			{
				return false;
			}

			if (ActionTypeHelpers.Matches(inputType, ActionType.CloseMenu))
			{
				soundPlayer.Play(SoundEffect.CancelOption);

				CancelledBuyingLives();
				return true;
			}

			if (ActionTypeHelpers.Matches(inputType, ActionType.SelectOption))
			{
				soundPlayer.Play(SoundEffect.SelectOption);

				platformServices.ShowBuyMoreLivesPlatformPopup(OnMoreLivesPurchased, OnMoreLivesPurchaseCancelled);
				return true;
			}
			return false;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Free refills restore lives as unpaid. A purchase first notifies LivesManager of the
		/// payment, then restores lives as paid.
		/// </summary>
		public void OnLivesRefilledForFree()
		{
			RestoreLivesAndClose(false);
		}
		public void OnMoreLivesPurchased()
		{
			LivesManager.OnUserPaidForSomething();
			RestoreLivesAndClose(true);
		}

		/// <summary>
		/// Ad rewards go through OnUserWatchedAdForLives with the given count instead of
		/// RestoreAllLives, then the overlay closes.
		/// </summary>
		public void OnWatchedAdForLives(int livesToRefill)
		{
			profile.LivesManager.OnUserWatchedAdForLives(livesToRefill, profile.PlayerId, profile.SelectedLevelId);
			Close();
		}

		/// <summary>
		/// Both kinds of cancellation only report to LivesManager and leave the overlay open.
		/// </summary>
		public void OnWatchAdForLivesCancelled()
		{
			profile.LivesManager.OnPlayerCanceledPurchase(profile.PlayerId, profile.SelectedLevelId);
		}

		public void OnMoreLivesPurchaseCancelled()
		{
			profile.LivesManager.OnPlayerCanceledPurchase(profile.PlayerId, profile.SelectedLevelId);
		}

		private void RestoreLivesAndClose(bool isPaid)
		{
			profile.LivesManager.RestoreAllLives(PlayerId, profile.SelectedLevelId, isPaid);
			Close();
		}
		private void Close()
		{
			// When returning to a Playing state, it is asked to reset its touch buttons before
			// navigation.
			if (ConfirmState is Playing)
			{
				(ConfirmState as Playing).ForceResetOfTouchButtons = true;
			}
			GoToConfirmState();
		}

		/// <summary>
		/// A valid upgrade goes to the confirm state, and a missing dismiss request quits the app.
		/// Otherwise the dismiss request is used, the match is shut down and its visible
		/// simulations are hidden before navigating.
		/// </summary>
		private void CancelledBuyingLives()
		{
			if (isValidUpgrade(profile.Entitlement))
			{
				GoToConfirmState();
			}
			else if (onDismiss == null)
			{
				App.Quit();
			}
			else
			{
				GameStateChangeRequest confirmChangeRequest = onDismiss.Value;
				GameStateChangeRequest changeRequest = confirmChangeRequest;
				GameStateType requestedState;
				// When a notification state may be shown, the dismiss request is parked as pending
				// and the notification state replaces the non-overlay state instead.
				if (NotificationStateManager.CanShowState(GameStateType, versus, false, out requestedState))
				{
					NotificationStateManager.PendingState = confirmChangeRequest;
					changeRequest = new GameStateChangeRequest(requestedState, GameStateChangeType.ReplaceNonOverlay);
				}

				if (versus.Match != null)
				{
					versus.Match.Shutdown();
					foreach (ISimulation simulation in versus.Match.Simulations)
					{
						if (!simulation.IsHidden)
						{
							simulation.Hide();
						}
					}
				}
				NavigateUsing(changeRequest, versus);
			}
		}

		private void GoToConfirmState()
		{
			// onUpgrade is used only when no ConfirmState was given. Otherwise ConfirmState
			// replaces the non-overlay state.
			if (ConfirmState == null && onUpgrade != null)
			{
				NavigateUsing(onUpgrade.Value, versus);
			}
			else
			{
				NavigateTo(ConfirmState, GameStateChangeType.ReplaceNonOverlay);
			}
		}

		#endregion
	}

	/// <summary>
	/// Key-giving menu. Select raises FireConfetti and close navigates back, and it can run as an
	/// overlay or as a full state.
	/// </summary>
	public class GenerateKeyMenu : GameStateBase
	{
		#region Private Fields

		private IPlayerProfile profile;
		private IController hostController;
		private ForegroundType? foregroundType;
		private bool isOverlay;

		#endregion

		#region Constructors

		public GenerateKeyMenu(ISoundPlayer soundPlayer, IPlayerProfile profile, IController hostController, ForegroundType? foregroundType, bool isOverlay)
			: base(GameStateType.GiveSteamKeysTitleMenu)
		{
			this.profile = profile;
			this.hostController = hostController;
			this.foregroundType = foregroundType;
			this.isOverlay = isOverlay;
		}
		#endregion

		#region Overrides

		public override Music? Music
		{
			// Title music plays only when the menu is not shown as an overlay.
			get { return IsOverlay ? null : Sounds.Music.Title as Music?; }
		}
		public override bool IsOverlay
		{
			get { return isOverlay; }
		}

		public override bool IsGui
		{
			get { return true; }
		}

		public override ForegroundType? ForegroundType
		{
			get { return foregroundType; }
		}

		public ulong PlayerId
		{
			// Exposes the network ID of the profile's player rather than the PlayerId struct.
			get { return profile.PlayerId.NetworkId; }
		}
		public PlatformServicesType PlatformServiceType
		{
			get { return profile.PlatformServicesType; }
		}
		public PlatformType PlatformType
		{
			get { return hostController.PlatformInputType; }
		}

		public bool FireConfetti { get; set; }

		public override void Enter(IGameState previousGameState)
		{
			base.Enter(previousGameState);
		}

		/// <summary>
		/// No per-frame work. This class never resets FireConfetti after setting it.
		/// </summary>
		public override void OnUpdate(ref float elapsedTime)
		{
		}

		public override bool OnInput(IController controller, ActionType inputType)
		{
			if (ActionTypeHelpers.Matches(inputType, ActionType.SelectOption))
			{
				FireConfetti = true;
				return true;
			}

			if (ActionTypeHelpers.Matches(inputType, ActionType.CloseMenu))
			{
				NavigateBack();
				return true;
			}
			return false;
		}

		#endregion
	}
}
