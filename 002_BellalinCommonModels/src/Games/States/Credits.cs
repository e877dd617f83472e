/*
 * The credits screen, which plays the title music and counts the seconds since it was entered for
 * the view to scroll by. The count starts from zero on each entry and grows by each frame's
 * elapsed time. Select or back plays the select sound. The flag given at construction then decides
 * the exit: pop down to the overworld, or go back one state.
 */
namespace Bellalin.Common.Models.Games.States
{
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// The credits roll. Confirm or back leaves: after the end of the story back to the map,
    /// from the extras menu back to it.
    /// </summary>
    public sealed class Credits : GameStateBase
    {
        private readonly ISoundPlayer soundPlayer;
        /// <summary>
        /// True after the end of the story: leaving pops to the overworld instead of going back one
        /// state.
        /// </summary>
        private readonly bool returnToOverworld;

        public Credits(ISoundPlayer soundPlayer, GameServiceSettings gameServiceSettings, bool returnToOverworld)
            : base(GameStateType.Credits)
        {
            this.soundPlayer = soundPlayer;
            this.GameServiceSettings = gameServiceSettings;
            this.returnToOverworld = returnToOverworld;
        }

        public GameServiceSettings GameServiceSettings { get; private set; }

        /// <summary>Seconds since the roll started; the view scrolls by it.</summary>
        public float ElapsedTime { get; private set; }

        public override bool IsGui
        {
            get { return true; }
        }

        public override Music? Music
        {
            get { return Sounds.Music.Title; }
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);
            // Reset on every entry, so coming back to the credits starts the roll from the top.
            this.ElapsedTime = 0;
        }

        public override void OnUpdate(ref float elapsedTime)
        {
            // The time passed in by reference is only read here, never changed.
            this.ElapsedTime += elapsedTime;
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            // The completion check keeps a second press from navigating twice.
            if (!this.IsComplete && inputType.Matches(ActionType.SelectOption | ActionType.CloseMenu))
            {
                this.soundPlayer.Play(SoundEffect.SelectOption);
                if (this.returnToOverworld)
                {
                    // Removes every state above the overworld, not just this one.
                    this.PopTo(GameStateType.Overworld);
                }
                else
                {
                    this.NavigateBack();
                }

                return true;
            }

            return false;
        }
    }
}
