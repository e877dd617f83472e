/*
 * Pauses the match on Enter and unpauses it on Exit, while OnUpdate still passes the paused match
 * its elapsed time. The commands act on the host's board, found by HostSimulation: the board of
 * the player at the pausing controller, else the first human's. Resume, back and a second Pause
 * press all pop this state only. Leaving picks its pop target by mode and clears the match first,
 * except in multiplayer, where the session returns to its lobby instead.
 */
namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Games.Modes;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Simulations;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// The pause menu over a running match: resume, reset the puzzle, the options, or leave the
    /// game (story back to the map, arcade back to the mode menu, multiplayer back to the lobby).
    /// The match is paused while it is shown.
    /// </summary>
    public sealed class Pausing : VersusMenuGameStateBase
    {
        private readonly ISettings settings;
        private readonly IPlatformOverlay platformOverlay;

        public Pausing(IVersus versus, IController hostController, ISettings settings, ISoundPlayer soundPlayer, IPlatformOverlay platformOverlay)
            : base(GameStateType.Pausing, hostController, settings, soundPlayer, versus, StringId.Pause)
        {
            this.settings = settings;
            this.platformOverlay = platformOverlay;
        }

        /// <summary>The running mode's name, for the view's labels.</summary>
        public StringId MatchModeName
        {
            get { return this.settings.MatchModeSettings.ModeName; }
        }

        public override bool UsesStrip
        {
            get { return true; }
        }

        public override bool IsStory
        {
            get { return this.settings.MatchModeSettings.ModeType.IsStoryMode(); }
        }

        public override ForegroundType? ForegroundType
        {
            // Keeps the running match's foreground visible behind the menu.
            get { return this.Versus.CurrentForeground; }
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);
            if (this.Versus.Match != null)
            {
                // Matched by TogglePaused(false) in Exit. ExitWhenBelowOverlay is not overridden,
                // so only Exit unpauses.
                this.Versus.Match.TogglePaused(true);
            }
        }

        public override void Exit(IGameState nextGameState)
        {
            base.Exit(nextGameState);
            if (this.Versus.Match != null)
            {
                this.Versus.Match.TogglePaused(false);
            }
        }

        public override void OnUpdate(ref float elapsedTime)
        {
            base.OnUpdate(ref elapsedTime);
            if (this.Versus.Match != null)
            {
                // The paused match still receives each frame's time through UpdateWhenPaused.
                this.Versus.Match.UpdateWhenPaused(elapsedTime);
            }
        }

        /// <summary>
        /// The IsComplete check stops a second Pause press from requesting another pop once this
        /// state has already asked to leave.
        /// </summary>
        public override bool OnInput(IController controller, ActionType inputType)
        {
            // Pause again resumes.
            if (!this.IsComplete && inputType.Matches(ActionType.Pause))
            {
                this.Resume();
                return true;
            }

            // The base returns false, so every other input stays unhandled here.
            return base.OnInput(controller, inputType);
        }

        protected override ICommand[] GetOptions()
        {
            return new ICommand[]
            {
                new SimpleCommand(StringId.ContinuePlaying, this.Resume, () => CommandState.Enabled),
                new SimpleCommand(StringId.ResetPuzzleCommand, this.ResetPuzzle, () => this.CanResetPuzzle() ? CommandState.Enabled : CommandState.Hidden),
                new SimpleCommand(StringId.ViewSettings, this.ViewSettings, () => this.HostProfile() != null ? CommandState.Enabled : CommandState.Hidden),
                new SimpleCommand(StringId.AccessibilityLeaveButton, this.LeaveGame, () => CommandState.Enabled),
            };
        }

        protected override ICommand GetBack()
        {
            return new SimpleCommand(StringId.GoBack, this.Resume, () => CommandState.Enabled);
        }

        private void Resume()
        {
            // NavigateBack pops with target None, which removes only this state and marks it
            // complete.
            this.NavigateBack();
        }

        private bool CanResetPuzzle()
        {
            ISimulation simulation = this.HostSimulation();
            // All three must hold: a host board exists, that board is in puzzle mode, and the mode
            // settings allow resets.
            return simulation != null && simulation.IsPuzzleMode && this.settings.MatchModeSettings.CanResetPuzzle;
        }

        private void ResetPuzzle()
        {
            ISimulation simulation = this.HostSimulation();
            if (simulation != null)
            {
                // Resets only the host's board, then resumes.
                simulation.ResetPuzzle(false, true);
            }

            this.Resume();
        }

        private void ViewSettings()
        {
            // Pushed with the host board's profile, so this pause menu remains below the options.
            this.NavigateTo(new OptionsMenu(this.HostProfile(), this.HostController, this.platformOverlay, this.settings, this.SoundPlayer, OptionsMenu.OptionsMenuState.General, this.Versus, true), GameStateChangeType.Push);
        }

        private void LeaveGame()
        {
            if (this.settings.MatchModeSettings.ModeType.IsStoryMode())
            {
                this.Versus.ClearMatch();
                // Story matches are cleared and return to the nearest Overworld state, dropping
                // every state above it.
                this.PopTo(GameStateType.Overworld);
            }
            else if (this.settings.MatchPlayerSettings.IsMultiplayer)
            {
                // The playing state below sees the session back in its lobby and opens it.
                this.Versus.SessionManager.CurrentSession.ReturnToLobby();
                // The match is not cleared on this path. Only the states above the nearest Playing
                // state are popped.
                this.PopTo(GameStateType.Playing);
            }
            else
            {
                this.Versus.ClearMatch();
                // Arcade matches are cleared and return to the nearest SelectMode state.
                this.PopTo(GameStateType.SelectMode);
            }
        }

        /// <summary>The board of the player at the pausing controller, else the first human's.</summary>
        private ISimulation HostSimulation()
        {
            if (this.Versus.Match == null)
            {
                return null;
            }

            ISimulation firstHuman = null;
            foreach (ISimulation simulation in this.Versus.Match.Simulations)
            {
                if (simulation.Player.IsHuman)
                {
                    // The pausing controller's own board wins over an earlier human's. With humans
                    // on boards 0 and 2 and the host at board 2, board 2 is returned; a host with
                    // no board gets board 0.
                    if (simulation.Player.LocalController.Equals(this.HostController))
                    {
                        return simulation;
                    }

                    if (firstHuman == null)
                    {
                        firstHuman = simulation;
                    }
                }
            }

            // Null when the match has no human player.
            return firstHuman;
        }

        private IPlayerProfile HostProfile()
        {
            ISimulation simulation = this.HostSimulation();
            // A null board gives a null profile, which hides the settings command.
            return simulation != null ? simulation.Player.Profile : null;
        }
    }
}
