using Bellalin.Common.Models.Games.States;

namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// Walks the player's avatar one level at a time to a target level, then on into the next or
    /// previous world when the move asked to leave this one
    /// </summary>
    public class ChangingLevel : OverworldStateBase
    {
        /// <summary>
        /// Seconds one hop between neighbouring levels takes, before the avatar's speed factor
        /// </summary>
        private const float HopTime = 0.1f;

        private readonly Overworld overworld;
        private readonly int targetLevel;
        private readonly bool triedToGoForward;
        private readonly bool triedToGoBackward;
        private readonly int destinationWorld;
        private bool legDrawn;

        public ChangingLevel(Overworld overworld, int targetLevel, bool triedToGoForward, bool triedToGoBackward, int destinationWorld)
        {
            this.overworld = overworld;
            this.targetLevel = targetLevel;
            this.triedToGoForward = triedToGoForward;
            this.triedToGoBackward = triedToGoBackward;
            this.destinationWorld = destinationWorld;
        }

        public override OverworldState Id
        {
            get { return OverworldState.ChangingLevel; }
        }

        public override void Enter()
        {
            Step();
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            var legTime = HopTime * overworld.PlayerAvatar.MovementSpeedIncrease;
            if (!IsComplete && (legDrawn || Elapsed >= legTime))
            {
                Step();
            }
        }

        /// <summary>
        /// The view has finished drawing a hop
        /// </summary>
        public override void Refresh()
        {
            legDrawn = true;
        }

        /// <summary>
        /// Hops one level towards the target, or finishes the move
        /// </summary>
        private void Step()
        {
            Elapsed = 0f;
            legDrawn = false;
            var current = overworld.CurrentLevel;
            if (targetLevel == 99 && current != 99)
            {
                overworld.ChangeLevel(false, true);
                return;
            }

            if (current != targetLevel && targetLevel != 99)
            {
                overworld.ChangeLevel(current == 99 || current < targetLevel, false);
                return;
            }

            IsComplete = true;
            if (triedToGoForward && destinationWorld > overworld.SelectedWorldIndex)
            {
                overworld.MoveToNextWorld(destinationWorld);
            }
            else if (triedToGoBackward && destinationWorld < overworld.SelectedWorldIndex)
            {
                overworld.MoveToPreviousWorld(destinationWorld);
            }
        }
    }
}
