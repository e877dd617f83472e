/*
 * Defines the rules that decide when a loaded asset may be released. Each ResourceScope carries
 * the AsyncResource it governs. ResourceLoader.Sweep calls ShouldUnloadAsset with the current
 * Game, and a true result lets the asset be unloaded. Every scope keeps its asset while a
 * transition is active, and several apply stricter rules on low-end devices. The subclasses cover
 * backgrounds, title screens, cutscene panels, whole cutscenes and the selected overworld world.
 */
using System;
using Bellalin.Common.Models.Games.States;
using Bellalin.Unity.Assets;
using UnityEngine;

namespace Bellalin.Unity.Assets
{
	/// <summary>
	/// ResourceLoader.LoadResource sets Request before the scope is stored, so Sweep and Update can
	/// read it without a null check.
	/// </summary>
	public abstract class ResourceScope
	{
		/// <summary>
		/// Gets the asset request.
		/// </summary>
		public AsyncResource Request { get; set; }
		/// <summary>
		/// Returns true if the game state no longer uses the asset.
		/// </summary>
		/// <param name="game">The game to base unused on.</param>
		public abstract bool ShouldUnloadAsset(Bellalin.Common.Models.Games.Game game);
	}

	public class BackgroundResourceScope : ResourceScope
	{
		Bellalin.Common.Models.Games.BackgroundType currentBackground;

		public BackgroundResourceScope(Bellalin.Common.Models.Games.BackgroundType currentBackground)
		{
			this.currentBackground = currentBackground;
		}
		/// <summary>
		/// Keeps the background during transitions and on the title and daily-challenges screens,
		/// and unloads it during cinematic cutscenes on low-end devices. Otherwise it unloads once
		/// the game's current background differs from the one this scope was created for.
		/// </summary>
		public override bool ShouldUnloadAsset(Bellalin.Common.Models.Games.Game game)
		{
			if (game.ActiveTransitionCount > 0)
			{
				return false;
			}
			if (ResourceLoader.IsLowEndDevice && game.CurrentState.GameStateType == Common.Models.Games.GameStateType.CinematicCutscenePlayer)
			{
				return true;
			}
			if (game.CurrentState.GameStateType == Bellalin.Common.Models.Games.GameStateType.Title ||
				game.CurrentState.GameStateType == Bellalin.Common.Models.Games.GameStateType.TitleToDailyChallengesOverworldTransition ||
				game.CurrentState.GameStateType == Common.Models.Games.GameStateType.DailyChallengesOverworld)
			{
				return false;
			}
			return game.CurrentBackground != currentBackground;
		}
	}

	public class TitleResourceScope : ResourceScope
	{
		public TitleResourceScope()
		{
		}
		/// <summary>
		/// Only low-end devices ever release title assets, and only outside a transition and
		/// outside every listed title, menu and puzzle-selection state. On other devices this
		/// always returns false.
		/// </summary>
		public override bool ShouldUnloadAsset(Bellalin.Common.Models.Games.Game game)
		{
			if (ResourceLoader.IsLowEndDevice)
			{
				if (game.ActiveTransitionCount > 0)
				{
					return false;
				}
				return game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleToOverworldTransition &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.PuzzleMode_PuzzleDetails &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.PuzzleMode_PuzzleDetailsToPuzzleTransition &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleAboutMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleBuyCoinMenuTransition &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleLogo &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleMainOptionsMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitlePlayMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleProfilesMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleProfilesMenuTransition &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleSettingsMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleLanguagesMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleProfilesOptionsMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleSwitchConfirmMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleCreditsMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.PuzzleMode_StarSelectTransition &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleGameMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleIntroMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleTournamentMenuTransition &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleTournamentLeaderboardMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleDailyChallengesMenuTransition &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleDailyResultsMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleNoThanksMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleGetMoreCoinsDialog &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleDialogSprintTransition &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.Title &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.TitleDifficultyMenu &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.PuzzleMode_SelectToStarSelectTransition &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.BuyCoinsMenu_Archimedes &&
					game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.PuzzleMode_SelectionTransition;
			}
			return false;
		}
	}

	public class PanelResourceScope : ResourceScope
	{
		int panelId;
		public PanelResourceScope(Bellalin.Common.Models.PuzzleMode.Cutscenes.PanelId panelId)
		{
			// Stored as an int so it can be compared numerically with the player's current panel.
			this.panelId = (int)panelId;
		}
		public override bool ShouldUnloadAsset(Bellalin.Common.Models.Games.Game game)
		{
			if (game.ActiveTransitionCount > 0)
			{
				return false;
			}
			Bellalin.Common.Models.Games.States.CutscenePlayer player = game.CurrentState as Bellalin.Common.Models.Games.States.CutscenePlayer;
			// Unloads outside a CutscenePlayer state, or once playback has passed this panel. For
			// panel 4, a current panel of 5 unloads and a current panel of 4 keeps.
			return player == null || panelId < (int)player.CurrentPanelId;
		}
	}

	/// <summary>
	/// Use for the resources of a panel that last a while like backgrounds and characters.
	/// </summary>
	public class CutsceneResourceScope : ResourceScope
	{
		public CutsceneResourceScope()
		{
		}
		public override bool ShouldUnloadAsset(Bellalin.Common.Models.Games.Game game)
		{
			if (game.ActiveTransitionCount > 0)
			{
				return false;
			}
			// Keeps the asset only while the cinematic cutscene player is the current state.
			return game.CurrentState.GameStateType != Bellalin.Common.Models.Games.GameStateType.CinematicCutscenePlayer;
		}
	}

	public class SelectedWorldResourceScope : ResourceScope
	{
		/// <summary>
		/// The world whose image this scope holds, compared against the game's current background.
		/// </summary>
		Common.Models.Games.BackgroundType background;
		public SelectedWorldResourceScope(Common.Models.Games.BackgroundType background)
		{
			this.background = background;
		}

		public override bool ShouldUnloadAsset(Bellalin.Common.Models.Games.Game game)
		{
			if (game.ActiveTransitionCount > 0)
			{
				return false;
			}
			// On low-end devices, only the Overworld state keeps the asset. Elsewhere the
			// overworld transitions and cutscene states also keep it, but as a fixed keep without
			// the distance check below.
			if (ResourceLoader.IsLowEndDevice)
			{
				if (game.CurrentState.GameStateType != Common.Models.Games.GameStateType.Overworld)
				{
					return true;
				}
			}
			else
			{
				if (game.CurrentState.GameStateType != Common.Models.Games.GameStateType.Overworld
					&& game.CurrentState.GameStateType != Common.Models.Games.GameStateType.TitleToOverworldTransition
				    && game.CurrentState.GameStateType != Common.Models.Games.GameStateType.PuzzleOverworldToDailyChallengesOverworldTransition
				    && game.CurrentState.GameStateType != Common.Models.Games.GameStateType.DailyChallengesOverworldToPuzzleOverworldTransition
					&& game.CurrentState.GameStateType != Common.Models.Games.GameStateType.CinematicCutscenePlayer
					&& game.CurrentState.GameStateType != Common.Models.Games.GameStateType.Cutscene)
				{
					return true;
				}
				if (game.CurrentState.GameStateType != Common.Models.Games.GameStateType.Overworld)
				{
					return false;
				}
			}
			// Example: the selected world Haunted is 2. With current background Creepy (3) the
			// distance is 1 and the image stays; with Outlands (4) it is 2 and the image is
			// unloaded.
			int selectedIndex = ToWorldIndex(background);
			int currentIndex = ToWorldIndex(game.CurrentBackground);
			// Keeps image loaded when transitioning in either direction between worlds, but not once you stop on the one you want.
			return Math.Abs(currentIndex - selectedIndex) > 1;
		}

		/// <summary>
		/// Gives each background a position so that neighbouring worlds differ by 1. Any background
		/// not listed throws ArgumentException, which propagates out of ShouldUnloadAsset and
		/// Sweep.
		/// </summary>
		int ToWorldIndex(Bellalin.Common.Models.Games.BackgroundType backgroundType)
		{
			switch (backgroundType)
			{
				case Common.Models.Games.BackgroundType.Gate:
					return 1;
				case Common.Models.Games.BackgroundType.Forest:
					return 7;
				case Common.Models.Games.BackgroundType.Milkyway:
					return 5;
				case Common.Models.Games.BackgroundType.Creepy:
					return 3;
				case Common.Models.Games.BackgroundType.Outlands:
					return 4;
				case Common.Models.Games.BackgroundType.Goblin:
					return 0;
				case Common.Models.Games.BackgroundType.Haunted:
					return 2;
				case Common.Models.Games.BackgroundType.Snow:
					return 6;
				case Common.Models.Games.BackgroundType.Dino:
					return 10;
				case Common.Models.Games.BackgroundType.Sea:
					return 9;
				case Common.Models.Games.BackgroundType.Sausage:
					return 8;
				case Common.Models.Games.BackgroundType.Nile:
					return 11;
				default:
					throw new System.ArgumentException("Cannot convert background to world index: " + backgroundType);
			}
		}
	}
}
