/*
 * Overlay menu where the player steps a practice puzzle difficulty between 0 and 2 with left and
 * right, then starts a game. The index is static, so it is shared by every instance and survives
 * reopening the menu. StartGame reads it through DifficultyIndex to set puzzle bounds, picks a
 * puzzle ID, creates and starts a match, and replaces this state with Playing.
 */
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Games.States
{
    public sealed class PracticePuzzleDifficultySelectionMenu : VersusMenuGameStateBase
    {
        private readonly IVersus versus;
        private readonly IPlayerProfile profile;
        private readonly ISettings settings;
        private readonly PuzzleSettings puzzleSettings;
        private readonly IRandomHelper random;
        /// <summary>
        /// OnInput keeps this within 0 to 2; the public DifficultyIndex setter does not check the
        /// range.
        /// </summary>
        private static int difficultyIndex;

        public PracticePuzzleDifficultySelectionMenu(IController hostController, ISoundPlayer soundPlayer, IVersus versus, ISettings settings, IPlayerProfile profile, PuzzleSettings puzzleSettings, IRandomHelper random)
            : base(GameStateType.PracticePuzzlesDifficultySelectionMenu, hostController, settings, soundPlayer, versus, StringId.PracticePuzzles)
        {
            this.versus = versus;
            this.profile = profile;
            this.settings = settings;
            this.puzzleSettings = puzzleSettings;
            this.random = random;
            SetIsOverlay(true);
        }

        public static int DifficultyIndex
        {
            get { return PracticePuzzleDifficultySelectionMenu.difficultyIndex; }
            set { PracticePuzzleDifficultySelectionMenu.difficultyIndex = value; }
        }

        public override ForegroundType? ForegroundType
        {
            // With no current session no foreground is drawn; otherwise the base choice applies.
            get { return this.versus.SessionManager.CurrentSession == null ? Models.Games.ForegroundType.None : base.ForegroundType; }
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            // Once complete, input is ignored and not passed to the base menu.
            if (IsComplete)
            {
                return false;
            }

            if (inputType.Matches(ActionType.MenuLeft))
            {
                // Example: at 0, MenuLeft leaves the index at 0 with no sound, yet the input still
                // reaches the base menu.
                if (difficultyIndex > 0)
                {
                    difficultyIndex--;
                    this.SoundPlayer.Play(SoundEffect.ChangePlayerDown);
                }
            }
            else if (inputType.Matches(ActionType.MenuRight) && difficultyIndex < 2)
            {
                difficultyIndex++;
                this.SoundPlayer.Play(SoundEffect.ChangePlayer);
            }

            // Left and right presses handled above also reach the base, so normal option
            // navigation still works.
            return base.OnInput(controller, inputType);
        }

        protected override ICommand[] GetOptions()
        {
            return new ICommand[] {
				new PuzzleDifficultyCommand(),
				new SimpleCommand(StringId.StartGame, this.StartGame),
			};
        }

        /// <summary>
        /// Order matters: the bounds are written to settings.PuzzleSettings before a puzzle ID is
        /// drawn, and the match is created before the session's StartGame is called.
        /// </summary>
        private void StartGame()
        {
            // Get the selected world
            PuzzleMode.World world = Overworld.GetWorld(this.settings.GameServiceSettings, this.profile.SelectedWorld, this.profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly);

            // Set min and max puzzles based on the modifier configuration,
            //  as well as the current setting of DifficultyIndex
            Overworld.SetDifficultyBoundsBasedOnPracticePuzzleDifficultyIndex(settings.PuzzleSettings,
                world.PracticePuzzleInfo.ConfigurationModifierSettings,
                PracticePuzzleDifficultySelectionMenu.DifficultyIndex);

            // Select a practice puzzle in the correct range
            settings.PuzzleSettings.PuzzleId = this.versus.PuzzleFactory.GetNextPuzzleID(this.random, puzzleSettings, world.PracticePuzzleInfo.ConfigurationModifierSettings);

            // Create a Match
            this.versus.CreateMatch();

            // Start the game, reset the timer and such
            this.versus.SessionManager.CurrentSession.StartGame();

            // Navigate to the Playing state
            this.NavigateTo(this.versus.CreateGameState(GameStateType.Playing, this.HostController), GameStateChangeType.Replace);
        }
    }
}
