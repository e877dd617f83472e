/*
 * Pauses on the map: Update adds time through the base class and, once 0.5 seconds have passed,
 * completes the step and asks the Overworld to move to the next level, passing on whether the next
 * match starts by itself.
 */
using Bellalin.Common.Models.Games.States;

namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// Waits a moment on the map, then moves the avatar on to the next level
    /// </summary>
    public class WaitAndMoveToNextLevel : OverworldStateBase
    {
        private const float WaitTime = 0.5f;

        private readonly Overworld overworld;
        private readonly bool automaticallyStartNextMatch;

        public WaitAndMoveToNextLevel(Overworld overworld, bool automaticallyStartNextMatch)
        {
            this.overworld = overworld;
            this.automaticallyStartNextMatch = automaticallyStartNextMatch;
        }

        public override OverworldState Id
        {
            get { return OverworldState.WaitAndMoveToNextLevel; }
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            if (Elapsed >= WaitTime && !IsComplete)
            {
                // Set before the call, so the step already reads complete while the Overworld
                // moves on.
                IsComplete = true;
                overworld.AutomaticallyMoveToNextLevel(automaticallyStartNextMatch);
            }
        }
    }
}
