namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// Common part of the avatar steps: a step that ends on its own after a time
    /// </summary>
    public abstract class OverworldStateBase : IOverworldState
    {
        /// <summary>
        /// Seconds the step has run
        /// </summary>
        protected float Elapsed;

        public abstract OverworldState Id { get; }

        public bool IsComplete { get; set; }

        public virtual void Enter()
        {
        }

        public virtual void Update(float elapsedTime)
        {
            Elapsed += elapsedTime;
        }

        public virtual void Refresh()
        {
        }
    }
}
