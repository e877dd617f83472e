/*
 * Readies the avatar on a level: Enter calls the Overworld's StartLevel, then Update adds time
 * through the base class and, from 0.5 seconds on, tries to start the game and completes the step.
 */
using Bellalin.Common.Models.Games.States;

namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// The avatar readies itself on the selected level, then the level starts
    /// </summary>
    public class StartLevel : OverworldStateBase
    {
        internal const float ReadyTime = 0.5f;

        private readonly Overworld overworld;
        /// <summary>
        /// Set with the first attempt, so TryStartGame runs once even if IsComplete is reset.
        /// </summary>
        private bool hasTriedToStart;

        public StartLevel(Overworld overworld)
        {
            this.overworld = overworld;
        }

        public override OverworldState Id
        {
            get { return OverworldState.StartLevel; }
        }

        public override void Enter()
        {
            overworld.StartLevel();
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            if (Elapsed >= ReadyTime && !hasTriedToStart)
            {
                hasTriedToStart = true;
                overworld.TryStartGame();
                IsComplete = true;
            }
        }
    }
}
