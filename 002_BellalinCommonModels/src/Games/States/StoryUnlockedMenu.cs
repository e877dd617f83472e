namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Entitlements;
    using Bellalin.Common.Models.Games.Modes;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Settings;

    /// <summary>
    /// Base of the unlock screens shown after a game. A confirm, back or touch moves on: to the
    /// next waiting unlock screen, else to the cutscene parked for after them, else back to the
    /// map in story mode or to the menu below otherwise.
    /// </summary>
    public abstract class StoryUnlockedMenu : GameStateBase
    {
        protected StoryUnlockedMenu(GameServiceSettings gameServiceSettings, GameStateType gameStateType, IPlayerProfile profile)
            : base(gameStateType)
        {
            this.GameServiceSettings = gameServiceSettings;
            this.Profile = profile;
        }

        public GameServiceSettings GameServiceSettings { get; private set; }

        /// <summary>The player the unlock belongs to.</summary>
        public IPlayerProfile Profile { get; private set; }

        public override bool IsGui
        {
            get { return true; }
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            if (!this.IsComplete && inputType.Matches(ActionType.SelectOption | ActionType.CloseMenu | ActionType.RotateCamera | ActionType.PuzzleUI0))
            {
                this.Continue();
                return true;
            }

            return false;
        }

        /// <summary>Leaves this screen for whatever follows it.</summary>
        protected virtual void Continue()
        {
            IGameState next = this.NextUnlockScreen();
            if (next != null)
            {
                this.NavigateTo(next, GameStateChangeType.Replace);
            }
            else if (NotificationStateManager.PendingCutscene != null)
            {
                CutscenePlayer cutscene = NotificationStateManager.PendingCutscene;
                NotificationStateManager.PendingCutscene = null;
                this.NavigateTo(cutscene, GameStateChangeType.Replace);
            }
            else if (Game.Settings != null && Game.Settings.MatchModeSettings.ModeType.IsStoryMode())
            {
                this.PopTo(GameStateType.Overworld);
            }
            else
            {
                this.NavigateBack();
            }
        }

        /// <summary>The next unlock screen with something waiting, in the order the lobby shows them.</summary>
        protected IGameState NextUnlockScreen()
        {
            bool isStoryTrial = this.Profile != null && this.Profile.Entitlement != null && this.Profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly;
            if (AvatarUnlockedMenu.CanUnlockAvatar(null))
            {
                return new AvatarUnlockedMenu(this.GameServiceSettings, this.Profile);
            }

            if (ModifierUnlockedMenu.CanUnlockModifier(null, isStoryTrial))
            {
                return new ModifierUnlockedMenu(this.GameServiceSettings, this.Profile);
            }

            if (SkipTokenUnlockedMenu.CanUnlockToken(null))
            {
                return new SkipTokenUnlockedMenu(this.GameServiceSettings, this.Profile);
            }

            if (MaxModifiersUnlockedMenu.CanUnlockMaxModifiers(null))
            {
                return new MaxModifiersUnlockedMenu(this.GameServiceSettings, this.Profile);
            }

            return null;
        }
    }
}
