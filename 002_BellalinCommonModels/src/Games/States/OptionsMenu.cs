/*
 * Drives every screen of the options menu from one class: the OptionsMenuState passed in picks
 * both the title and the list of commands that GetOptions builds. Moving to a sub-screen pushes a
 * fresh OptionsMenu with another state, carrying over the host profile, settings, overlay flag and
 * services. Most commands write straight to the host profile or to GameServiceSettings as soon as
 * a value changes. The static ControllerToExamine is shared state between instances: it is set
 * just before the controller settings screen is pushed and cleared when any other options screen
 * is entered. A fullscreen change arms a short timer, and when it runs out the screen replaces
 * itself with an identical new instance.
 */
namespace Bellalin.Common.Models.Games.States
{
	using Bellalin.Common.Models.Commands;
	using Bellalin.Common.Models.Games;
	using Bellalin.Common.Models.Input;
	using Bellalin.Common.Models.PlatformServices;
	using Bellalin.Common.Models.Players.Profiles;
	using Bellalin.Common.Models.Resources;
	using Bellalin.Common.Models.Settings;
	using Bellalin.Common.Models.Sounds;
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	public class OptionsMenu : VersusMenuGameStateBase
	{
		/// <summary>
		/// Fixed for the life of the instance; showing a different screen always means building a
		/// new OptionsMenu with another state.
		/// </summary>
		private readonly OptionsMenuState state;
		private readonly IPlatformOverlay platformOverlay;
		private readonly ISettings settings;
		private readonly IPlayerProfile host;
		/// <summary>
		/// Seconds left before RefreshSelf runs; zero or below means no refresh is pending. Only
		/// OnFullscreenChanged arms it.
		/// </summary>
		private float refreshTimer;

		/// <summary>
		/// The title is worked out from state by ToStringId before the base constructor runs, so an
		/// unknown state throws ArgumentException during construction.
		/// </summary>
		public OptionsMenu(IPlayerProfile host, IController hostController, IPlatformOverlay platformOverlay, ISettings settings, ISoundPlayer soundPlayer, OptionsMenuState state, IVersus versus, bool isOverlay) :
			base(GameStateType.OptionsMenu, hostController, settings, soundPlayer, versus, OptionsMenu.ToStringId(state))
		{
			this.platformOverlay = platformOverlay;
			this.settings = settings;
			this.host = host;
			this.state = state;
			this.SetIsOverlay(isOverlay);
		}

		public enum OptionsMenuState
		{
			General,
			DisplaySettings,
			SoundSettings,
			GameSettings,
			DeleteData,
			SelectControllerSettings,
			ControllerSettings
		}

		/// <summary>
		/// Shared by all instances. GoToSubMenu(menu, controller) sets it before the new screen is
		/// built, PlatformInputType reads it, and the snap option reads its Id, so the
		/// ControllerSettings screen expects it to be set.
		/// </summary>
		static public IController ControllerToExamine { get; set; }

		public override Music? Music
		{
			get { return Bellalin.Common.Models.Sounds.Music.Title; }
		}

		public override AttractModeType AttractModeType
		{
			get { return AttractModeType.Title; }
		}

		public override bool UsesStrip
		{
			get { return true; }
		}

		public override ForegroundType? ForegroundType
		{
			// As an overlay the base foreground is kept; as a full screen no foreground is drawn.
			get { return this.IsOverlay ? base.ForegroundType : Bellalin.Common.Models.Games.ForegroundType.None; }
		}

		public bool IsColorBlindModeOn
		{
			// Any mode other than Normal counts as on, though OnColorModeChanged only ever writes
			// HighContrast or Normal.
			get { return host.ColorMode != ColorMode.Normal; }
		}

		public override PlatformType PlatformInputType
		{
			get
			{
				// While a controller is being examined, prompts follow that controller's input
				// type rather than the base one.
				return (OptionsMenu.ControllerToExamine != null) ? OptionsMenu.ControllerToExamine.PlatformInputType : base.PlatformInputType;
			}
		}

		protected override GameStateType DefaultBackTarget
		{
			get
			{
				// Only the top-level General screen, shown as a full screen to a host holding the
				// party-mode entitlement, backs out to Title; in every other case None is returned
				// and the base default applies.
				return
					state == OptionsMenuState.General &&
					!this.IsOverlay &&
					host.Entitlement.Name == StringId.PartyModeSku ? GameStateType.Title : GameStateType.None;
			}
		}

		public override void Enter(IGameState previousGameState)
		{
			// Entering again, for example when a pushed screen returns here, cancels any refresh
			// still pending from before.
			this.refreshTimer = 0.0f;
			base.Enter(previousGameState);

			// Clears the shared controller for every state except ControllerSettings, so prompts
			// on other screens go back to the base input type.
			if (state != OptionsMenuState.ControllerSettings)
			{
				OptionsMenu.ControllerToExamine = null;
			}
		}

		public override void OnUpdate(ref float elapsedTime)
		{
			// Example: with the timer at 0.5 and frames of 0.2 seconds, it reads 0.3, then 0.1,
			// then -0.1, and the refresh fires on the third frame. It fires once, because the
			// replacement instance starts with the timer at zero.
			if (this.refreshTimer > 0.0f)
			{
				this.refreshTimer -= elapsedTime;
				if (this.refreshTimer <= 0.0f)
				{
					RefreshSelf();
				}
			}

			base.OnUpdate(ref elapsedTime);
		}

		protected override ICommand[] GetOptions()
		{
			// Each call builds new command objects, so the values they start from are read from
			// the host and settings at the moment of the call.
			switch (state)
			{
				case OptionsMenuState.General:
					return GeneralOptions();

				case OptionsMenuState.DisplaySettings:
					return DisplaySettingsOptions();

				case OptionsMenuState.SoundSettings:
					return SoundSettingsOptions();

				case OptionsMenuState.GameSettings:
					return GameSettingsOptions();

				case OptionsMenuState.DeleteData:
					return DeleteDataOptions();

				case OptionsMenuState.ControllerSettings:
					return ControllerSettingsOptions();

				case OptionsMenuState.SelectControllerSettings:
					return SelectControllerSettingsOptions();

				default:
					throw new System.ArgumentException("Unable to get commands for state: " + state);
			}
		}

		protected override ICommand GetBack()
		{
			// Back is always enabled and goes through NavigateBack, unlike the delete screen's
			// cancel entry, which uses Back.Execute.
			return new SimpleCommand(
				StringId.BackKeyPrompt,
				NavigateBack,
				() => CommandState.Enabled);
		}

		private static StringId ToStringId(OptionsMenuState state)
		{
			// DeleteData uses the confirmation question as its title and General uses
			// ViewSettings. A new state must be added here as well as in GetOptions.
			switch (state)
			{
				case OptionsMenuState.General:
					return StringId.ViewSettings;

				case OptionsMenuState.DisplaySettings:
					return StringId.DisplaySettings;

				case OptionsMenuState.SoundSettings:
					return StringId.SoundSettings;

				case OptionsMenuState.GameSettings:
					return StringId.GameplaySettings;

				case OptionsMenuState.DeleteData:
					return StringId.DeleteSaveConfirmation;

				case OptionsMenuState.ControllerSettings:
					return StringId.Controls;

				case OptionsMenuState.SelectControllerSettings:
					return StringId.SelectControllerSettings;

				default:
					throw new System.ArgumentException("Unable to convert OptionsMenuState to StringId: " + state);
			}
		}

		/// <summary>
		/// The array order is the display order. Hidden entries stay in the array, and their state
		/// callbacks decide visibility each time they are asked.
		/// </summary>
		private ICommand[] GeneralOptions()
		{
			SimpleCommand soundOptions = new SimpleCommand(
				StringId.SoundSettings,
				() => GoToSubMenu(OptionsMenuState.SoundSettings),
				() => CommandState.Enabled);

			SimpleCommand gameplayOptions = new SimpleCommand(
				StringId.GameplaySettings,
				() => GoToSubMenu(OptionsMenuState.GameSettings),
				() => CommandState.Enabled);

			ICommand controlsOptions = new ControllerCommand(
				StringId.Controls,
				GoToControls,
				(IController c) => settings.GameServiceSettings.ShowControlsOption ? CommandState.Enabled : CommandState.Hidden);
			
			SimpleCommand displayOptions = new SimpleCommand(
				StringId.DisplaySettings, 
				() => GoToSubMenu(OptionsMenuState.DisplaySettings), 
				() => settings.GameServiceSettings.CanChangeDisplay ? CommandState.Enabled : CommandState.Hidden);

			// Worked out once, when the list is built, and captured as a bool: only a non-local
			// session that the local player hosts shows the entry. A later change to the session
			// shows up only after the list is rebuilt.
			bool enableOnlineSettings = this.Versus.SessionManager != null && this.Versus.SessionManager.CurrentSession != null && !this.Versus.SessionManager.CurrentSession.IsLocal && 
				this.Versus.SessionManager.CurrentSession.IsLocalPlayerHost;
			SimpleCommand onlineSettings = new SimpleCommand(
				StringId.OnlineSettings,
				() => GoToOnlineSettings(),
				() => enableOnlineSettings ? CommandState.Enabled : CommandState.Hidden);

			// Any non-local session shows the player list, whether or not this player hosts it.
			bool enableViewPlayers = this.Versus.SessionManager != null && this.Versus.SessionManager.CurrentSession != null && !this.Versus.SessionManager.CurrentSession.IsLocal;
			SimpleCommand viewPlayers = new SimpleCommand(
				StringId.PlayerList,
				() => GoToPlayerList(),
				() => enableViewPlayers ? CommandState.Enabled : CommandState.Hidden);

			// Starts as on when the host holds the party-mode entitlement, and toggles between
			// false and true. It is visible only with the entitlement's permission, local
			// multiplayer available and the menu not shown as an overlay.
			ICommand partyMode = new ArgumentCommand<bool>(
				StringId.PartyModeSubMenu,
				StringId.OnOffOption,
				(_, isEnabled) => OnPartyModeChanged(_, isEnabled),
				(bool isEnabled) => host.Entitlement.CanEnablePartyMode && settings.GameServiceSettings.LocalMultiplayerAvailable && !this.IsOverlay ? CommandState.Enabled : CommandState.Hidden,
				host.Entitlement.Name == StringId.PartyModeSku,
				false,
				true);

			bool showDeleteComamnd = false;
			SimpleCommand deleteSave =
				new SimpleCommand(
					StringId.DeleteSave,
					() => GoToSubMenu(OptionsMenuState.DeleteData),
					() => showDeleteComamnd ? CommandState.Enabled : CommandState.Hidden);

			var options = new ICommand[]
			{
				onlineSettings,
				viewPlayers,
				soundOptions,
				gameplayOptions,
				controlsOptions,
				displayOptions,
				partyMode,
				new ArgumentCommand<StringId>(
					StringId.Language,
					StringId.LanguageOption,
					(_, language) => OnLanguageChanged(_, language),
					(StringId language) => this.IsOverlay ? CommandState.Hidden : (GameStateBase.ChangingCulture ? CommandState.Disabled : CommandState.Enabled),
					ValidateLanguageStringForCurrentPlatform(host.CultureInfo.ToStringId()),
					GetLanguageNames()),
				deleteSave,
			};

			return options;
		}

		/// <summary>
		/// Party mode is applied right away. Only switching it on also opens an explanatory alert;
		/// switching it off gives no prompt.
		/// </summary>
		private void OnPartyModeChanged(ArgumentCommand<bool> sender, bool argument)
		{
			this.Versus.SetPartyMode(argument);
			if (argument)
			{
				NavigateTo(new AlertMenu(HostController, SoundPlayer, this.Versus, platformOverlay, this.PlatformSystemType, StringId.PartyModeTitle, new ContentString(StringId.PartyModeDescription)), GameStateChangeType.Alert);
			}
		}

		/// <summary>
		/// This handler and the ones after it write straight to the host profile as the value
		/// changes, with no confirm step.
		/// </summary>
		private void OnSoundVolumeChanged(ArgumentCommand<int> sender, int soundVolume)
		{
			host.SoundVolume = soundVolume;
		}

		private void OnMusicVolumeChanged(ArgumentCommand<int> sender, int musicVolume)
		{
			host.MusicVolume = musicVolume;
		}

		private void OnVoiceVolumeChanged(ArgumentCommand<int> sender, int voiceVolume)
		{
			host.VoiceVolume = voiceVolume;
		}

		private void OnMuteChanged(ArgumentCommand<bool> sender, bool argument)
		{
			host.ShouldMute = argument;
		}

		private void OnBlockAnimationsChanged(ArgumentCommand<bool> sender, bool argument)
		{
			host.ShouldAnimateBlocks = argument;
		}

		private void OnVibrationChanged(ArgumentCommand<bool> sender, bool argument)
		{
			host.ShouldVibrate = argument;
		}

		private void OnHoldToPauseChanged(ArgumentCommand<bool> sender, bool argument)
		{
			host.ShouldHoldToPause = argument;
		}

		private void OnSimulationOrientationChanged(ArgumentCommand<StringId> sender, StringId argument)
		{
			// Any value other than SimulationsOnLeft is stored as right.
			host.ShowSimulationsOnLeft = (argument == StringId.SimulationsOnLeft);
		}

		/// <summary>
		/// Swaps only the generic Portuguese entry, and only when the platform provides a non-Null
		/// replacement; every other language passes through unchanged.
		/// </summary>
		private StringId ValidateLanguageStringForCurrentPlatform(StringId languageId)
		{
			if (languageId == StringId.LanguageOptionPortuguese && settings.GameServiceSettings.PlatformSpecificPortuguese != StringId.Null)
			{
				languageId = settings.GameServiceSettings.PlatformSpecificPortuguese;
			}

			return languageId;
		}

		/// <summary>
		/// One entry per supported culture, in the same order, so an index into this array is also
		/// an index into SupportedCultures.
		/// </summary>
		private StringId[] GetLanguageNames()
		{
			CultureInfo[] cultureInfo = settings.SupportedCultures;
			StringId[] result = new StringId[cultureInfo.Length];
			for (int i = 0; i < cultureInfo.Length; ++i)
			{
				result[i] = ValidateLanguageStringForCurrentPlatform(cultureInfo[i].ToStringId());
			}

			return result;
		}

		private void OnLanguageChanged(ArgumentCommand<StringId> sender, StringId argument)
		{
			// Uses SelectedIndex rather than the argument, because the argument may be the
			// substituted Portuguese id, which cannot be mapped back to a culture directly. This
			// depends on GetLanguageNames keeping the arrays parallel.
			host.CultureInfo = settings.SupportedCultures[sender.SelectedIndex];
		}

		private void OnColorModeChanged(ArgumentCommand<bool> sender, bool argument)
		{
			host.ColorMode = argument ? ColorMode.HighContrast : ColorMode.Normal;
		}

		/// <summary>
		/// Pushed rather than replaced, so Back returns to this screen. The new instance inherits
		/// the overlay flag.
		/// </summary>
		private void GoToSubMenu(OptionsMenuState menu)
		{
			OptionsMenu optionsMenu = new OptionsMenu(host, this.HostController, platformOverlay, settings, this.SoundPlayer, menu, this.Versus, this.IsOverlay);
			NavigateTo(optionsMenu, GameStateChangeType.Push);
		}

		private void GoToSubMenu(OptionsMenuState menu, IController controller)
		{
			// Must be set before GoToSubMenu builds and enters the new screen, because Enter
			// clears it for every state other than ControllerSettings.
			OptionsMenu.ControllerToExamine = controller;
			GoToSubMenu(menu);
		}

		/// <summary>
		/// Counts distinct local input types the same way SelectControllerSettingsOptions lists
		/// them. Example: two controllers of one type plus one of another give 2, so the selection
		/// screen opens. When ShowControllerNames is off the count stays 0, and the invoking
		/// controller is examined directly.
		/// </summary>
		private void GoToControls(IController controller)
		{
			int localControllers = 0;
			if (settings.GameServiceSettings.ShowControllerNames)
			{
				// Count the number of (non-virtual) controller options.
				List<IController> controllers = this.Versus.InputManager.ConnectedControllers;
				for (int i = 0; i < controllers.Count; ++i)
				{
					if (controllers[i].PlatformInputType != PlatformType.Network)
					{
						// Only list each type once.
						bool addInput = true;
						// Skips this controller if an earlier non-network controller already has
						// the same input type, so each type is counted once.
						for (int j = 0; j < i; ++j)
						{
							if ((controllers[j].PlatformInputType != PlatformType.Network) &&
								(controllers[i].PlatformInputType == controllers[j].PlatformInputType))
							{
								addInput = false;
								break;
							}
						}

						if (addInput)
						{
							++localControllers;
						}
					}
				}

				// The touch controller adds one more type, but only when it reports Touch as its
				// input type.
				if (this.Versus.InputManager.TouchController.PlatformInputType == PlatformType.Touch)
				{
					++localControllers;
				}
			}
			
			// With at most one type there is nothing to choose from, so the controller that picked
			// the option is examined directly.
			if (localControllers <= 1)
			{
				// Link controllers together so they share the same options.
				if (controller.LinkedController != null)
				{
					controller = controller.LinkedController;
				}

				GoToSubMenu(OptionsMenuState.ControllerSettings, controller);
			}
			else
			{
				GoToSubMenu(OptionsMenuState.SelectControllerSettings);
			}
		}

		/// <summary>
		/// Each change is applied to GameServiceSettings at once; the starting values are read from
		/// the current settings.
		/// </summary>
		private ICommand[] DisplaySettingsOptions()
		{
			ArgumentCommand<bool> fullscreenOption = new ArgumentCommand<bool>(
				StringId.FullScreen,
				StringId.OnOffOption,
				(_, isFullscreen) => OnFullscreenChanged(_, isFullscreen),
				(bool isFullscreen) => CommandState.Enabled,
				settings.GameServiceSettings.IsFullscreen,
				false,
				true);

			ArgumentCommand<ScreenResolution> resolutionOption = new ArgumentCommand<ScreenResolution>(
				StringId.ScreenResolution,
				StringId.ScreenResolutionOption,
				(_, resolution) => OnResolutionChanged(_, resolution),
				(ScreenResolution resolution) => CommandState.Enabled,
				settings.GameServiceSettings.CurrentResolution,
				settings.GameServiceSettings.AvailableResolutions);

			ArgumentCommand<bool> vsyncOption = new ArgumentCommand<bool>(
				StringId.ScreenVsync,
				StringId.OnOffOption,
				(_, isEnabled) => OnVsyncChanged(_, isEnabled),
				(bool isEnabled) => CommandState.Enabled,
				settings.GameServiceSettings.ScreenManager.VsyncEnabled,
				false,
				true);

			var options = new ICommand[]
			{
				fullscreenOption,
				resolutionOption,
				vsyncOption
			};

			return options;
		}

		private void OnFullscreenChanged(ArgumentCommand<bool> sender, bool isFullscreen)
		{
			settings.GameServiceSettings.IsFullscreen = isFullscreen;
			// The display change is followed half a second later by a rebuild of this screen
			// through OnUpdate.
			this.refreshTimer = 0.5f;
		}

		private void OnResolutionChanged(ArgumentCommand<ScreenResolution> sender, ScreenResolution argument)
		{
			settings.GameServiceSettings.CurrentResolution = argument;
		}

		private void OnVsyncChanged(ArgumentCommand<bool> sender, bool argument)
		{
			settings.GameServiceSettings.ScreenManager.VsyncEnabled = argument;
		}

		private ICommand[] GameSettingsOptions()
		{
			ArgumentCommand<bool> blockAnimationOption = new ArgumentCommand<bool>(
				StringId.BlockAnimations,
				StringId.OnOffOption,
				(_, isEnabled) => OnBlockAnimationsChanged(_, isEnabled),
				(bool isEnabled) => CommandState.Enabled,
				host.ShouldAnimateBlocks,
				false,
				true);

			ArgumentCommand<bool> colorModeOption = new ArgumentCommand<bool>(
				StringId.ColorBlindMode,
				StringId.ColorBlindModeOption,
				(_, isEnabled) => OnColorModeChanged(_, isEnabled),
				(bool isEnabled) => CommandState.Enabled,
				this.IsColorBlindModeOn,
				false,
				true);

			// The label text is platform-specific, and the option is hidden when the host
			// controller cannot rumble.
			ArgumentCommand<bool> vibrationOption = new ArgumentCommand<bool>(
				settings.GameServiceSettings.PlatformSpecificControllerVibrationText,
				StringId.OnOffOption,
				(_, isEnabled) => OnVibrationChanged(_, isEnabled),
				(bool isEnabled) => HostController.Rumbler.CanRumble ? CommandState.Enabled : CommandState.Hidden,
				host.ShouldVibrate,
				false,
				true);

			ArgumentCommand<bool> holdtoPauseOption = new ArgumentCommand<bool>(
				StringId.HoldToPause,
				StringId.OnOffOption,
				(_, isEnabled) => OnHoldToPauseChanged(_, isEnabled),
				(bool isEnabled) => (settings.GameServiceSettings.IsInPortraitMode ? CommandState.Hidden : CommandState.Enabled),
				host.ShouldHoldToPause,
				false,
				true);
			
			StringId initialOption = (host.ShowSimulationsOnLeft)
				? StringId.SimulationsOnLeft
				: StringId.SimulationsOnRight;
			ArgumentCommand<StringId> simulationOrientation = new ArgumentCommand<StringId>(
				StringId.SimulationOrientation,
				StringId.SimulationOrientationOption,
				(_, argument) => this.OnSimulationOrientationChanged(_, argument),
				(isEnabled) => CommandState.Hidden,
				initialOption,
				new StringId[] { StringId.SimulationsOnLeft, StringId.SimulationsOnRight });
			simulationOrientation.ForceRadioButton = true;

			var options = new ICommand[]
			{
				blockAnimationOption,
				colorModeOption,
				vibrationOption,
				holdtoPauseOption,
				simulationOrientation,
			};

			return options;
		}

		/// <summary>
		/// Cancel just goes back; confirm deletes the save and then goes back through DeleteSave.
		/// </summary>
		private ICommand[] DeleteDataOptions()
		{
			var options = new ICommand[]
			{
				new SimpleCommand(StringId.DoNotDeleteData, Back.Execute),
				new SimpleCommand(StringId.ConfirmDeleteData, DeleteSave)
			};

			return options;
		}

		private ICommand[] SoundSettingsOptions()
		{
			// Volumes are steps from 0 to 10, eleven values in all. The voice entry reuses the
			// music value format, and the voice and mute entries are hidden unless remote player
			// voice is allowed.
			ArgumentCommand<int> soundSetting = new ArgumentCommand<int>(
				StringId.SoundVolume,
				StringId.SoundVolumeOption,
				(_, argument) => OnSoundVolumeChanged(_, argument),
				(int volume) => CommandState.Enabled,
				host.SoundVolume,
				new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });

			ArgumentCommand<int> musicSetting = new ArgumentCommand<int>(
				StringId.MusicVolume,
				StringId.MusicVolumeOption,
				(_, argument) => OnMusicVolumeChanged(_, argument),
				(int volume) => CommandState.Enabled,
				host.MusicVolume,
				new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });

			ArgumentCommand<int> voiceSetting = new ArgumentCommand<int>(
				StringId.VoiceVolume,
				StringId.MusicVolumeOption,
				(_, argument) => OnVoiceVolumeChanged(_, argument),
				(int volume) => settings.GameServiceSettings.AllowRemotePlayerVoice ? CommandState.Enabled : CommandState.Hidden,
				host.VoiceVolume,
				new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });

			ArgumentCommand<bool> muteSetting = new ArgumentCommand<bool>(
				StringId.MuteVoice,
				StringId.OnOffOption,
				(_, argument) => OnMuteChanged(_, argument),
				(bool isEnabled) => settings.GameServiceSettings.AllowRemotePlayerVoice ? CommandState.Enabled : CommandState.Hidden,
				host.ShouldMute,
				false,
				true);

			var options = new ICommand[]
			{
				soundSetting,
				musicSetting,
				voiceSetting,
				muteSetting,
			};

			return options;
		}

		/// <summary>
		/// Lists one entry per distinct non-network input type; the first connected controller of
		/// that type stands for the type.
		/// </summary>
		private ICommand[] SelectControllerSettingsOptions()
		{
			List<ICommand> options = new List<ICommand>();

			List<IController> controllers = this.Versus.InputManager.ConnectedControllers;
			for (int i = 0; i < controllers.Count; ++i)
			{
				// Don't show virtual controller options.
				if (controllers[i].PlatformInputType != PlatformType.Network)
				{
					// Only list each type once.
					bool addInput = true;
					for (int j = 0; j < i; ++j)
					{
						if ((controllers[j].PlatformInputType != PlatformType.Network) &&
							(controllers[i].PlatformInputType == controllers[j].PlatformInputType))
						{
							addInput = false;
							break;
						}
					}

					if (addInput)
					{
						// A copy made inside the loop, so each lambda captures its own controller
						// rather than sharing one variable.
						IController controller = controllers[i];
						
						options.Add(new SimpleCommand(
							new StringDescription(StringId.ControllerName,
								controller.PlatformInputType),
							() => GoToSubMenu(OptionsMenuState.ControllerSettings, controller),
							() => controller.IsConnected ? CommandState.Enabled : CommandState.Hidden));
					}
				}
			}

			// The touch entry is added only when a real touch controller exists (not
			// NullController) and it has the TouchOrMouse id. It stays enabled without any
			// connection check.
			if (this.Versus.InputManager.TouchController != NullController.Instance && this.Versus.InputManager.TouchController.Id == ControllerId.TouchOrMouse)
			{
				IController touchController = this.Versus.InputManager.TouchController;
				options.Add(new SimpleCommand(
					new StringDescription(StringId.ControllerName,
						touchController.PlatformInputType),
					() => GoToSubMenu(OptionsMenuState.ControllerSettings, touchController),
					() => CommandState.Enabled));
			}

			return options.ToArray();
		}

		/// <summary>
		/// A display-only list of bindings: each command offers a single fixed ActionType and is
		/// Disabled, so nothing can be changed here.
		/// </summary>
		private ICommand[] ControllerSettingsOptions()
		{
			ArgumentCommand<ActionType> moveLeftRightOption = new ArgumentCommand<ActionType>(
				StringId.MoveCommand,
				StringId.ActionTypeOption,
				OnMoveActionChanged,
				(ActionType volume) => CommandState.Disabled, 
				ActionType.MoveShipLeft,
				new ActionType[] { ActionType.MoveShipLeft });

			ArgumentCommand<ActionType> fireOption = new ArgumentCommand<ActionType>(
				StringId.FireCommand,
				StringId.ActionTypeOption,
				OnMoveActionChanged,
				(ActionType volume) => CommandState.Disabled,
				ActionType.Fire,
				new ActionType[] { ActionType.Fire });

			ArgumentCommand<ActionType> snapOption = new ArgumentCommand<ActionType>(
				StringId.SnapCommand,
				StringId.ActionTypeOption,
				OnMoveActionChanged,
				(ActionType volume) => OptionsMenu.ControllerToExamine.Id == ControllerId.TouchOrMouse ? CommandState.Hidden : CommandState.Disabled,
				ActionType.SnapLeft,
				new ActionType[] { ActionType.SnapLeft });

			ArgumentCommand<ActionType> resetOption = new ArgumentCommand<ActionType>(
				StringId.ResetPuzzleCommand,
				StringId.ActionTypeOption,
				OnMoveActionChanged,
				(ActionType volume) => CommandState.Disabled,
				ActionType.ResetPuzzle,
				new ActionType[] { ActionType.ResetPuzzle });

			ICommand[] options = new ICommand[]
			{
				moveLeftRightOption,
				fireOption,
				snapOption,
				resetOption,
			};

			return options;
		}

		private void OnMoveActionChanged(ArgumentCommand<ActionType> sender, ActionType argument)
		{
		}
		
		/// <summary>
		/// Deletes first and only then leaves the confirmation screen.
		/// </summary>
		private void DeleteSave()
		{
			host.DeleteSavedGame();
			Back.Execute();
		}

		private void GoToOnlineSettings()
		{
			// The online screens come from the Versus factory, not from this class, and are pushed
			// so Back returns here.
			var onlineSettings = this.Versus.CreateGameState(GameStateType.OnlineSettingsMenu, null);
			NavigateTo(onlineSettings, GameStateChangeType.Push);
		}

		private void GoToPlayerList()
		{
			var onlineSettings = this.Versus.CreateGameState(GameStateType.PlayerListMenu, null);
			NavigateTo(onlineSettings, GameStateChangeType.Push);
		}

		private void RefreshSelf()
		{
			// Rebuild the options to fix layout issues with changing aspect ratios.
			NavigateTo(new OptionsMenu(this.host, this.HostController, this.platformOverlay, this.settings, this.SoundPlayer, this.state, this.Versus, this.IsOverlay), GameStateChangeType.Replace);
		}
	}
}
