using Bellalin.Common.Models.Tweens;

namespace Bellalin.Common.Models.States
{
    /// <summary>
    /// A state that plays a set of tweens and completes when all of them have finished
    /// </summary>
    public abstract class TweenBasedState : IState
    {
        /// <summary>
        /// Tweens being played, made on <see cref="Enter"/>
        /// </summary>
        private Tween[] tweens;

        /// <summary>
        /// Gets whether every tween has finished
        /// </summary>
        public bool IsComplete
        {
            get
            {
                if (tweens == null)
                    return false;

                for (int i = 0; i < tweens.Length; i++)
                {
                    if (!tweens[i].IsComplete)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets or sets whether the manager should skip <see cref="GCFlush"/>
        /// </summary>
        public bool SkipFlush { get; set; }

        /// <summary>
        /// Makes the tweens to play
        /// </summary>
        protected abstract Tween[] CreateTween();

        /// <summary>
        /// Starts the tweens
        /// </summary>
        public virtual void Enter()
        {
            tweens = CreateTween();
        }

        /// <summary>
        /// Advances every tween by the elapsed time
        /// </summary>
        public virtual void Update(ref float elapsedTime)
        {
            if (tweens == null)
                Enter();

            for (int i = 0; i < tweens.Length; i++)
                tweens[i].Update(elapsedTime);
        }

        /// <summary>
        /// Drops the tweens
        /// </summary>
        public virtual void GCFlush()
        {
            tweens = null;
        }
    }
}
