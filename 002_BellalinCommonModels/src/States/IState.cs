namespace Bellalin.Common.Models.States
{
    /// <summary>
    /// One step of a state machine run by a <see cref="StateManager{T}"/>
    /// </summary>
    public interface IState
    {
        /// <summary>
        /// Gets whether the state has finished and the next one may start
        /// </summary>
        bool IsComplete { get; }

        /// <summary>
        /// Gets or sets whether the manager should skip <see cref="GCFlush"/> when the state ends
        /// </summary>
        bool SkipFlush { get; set; }

        /// <summary>
        /// Called when the state becomes the current one
        /// </summary>
        void Enter();

        /// <summary>
        /// Advances the state; a state may consume some or all of the elapsed time
        /// </summary>
        void Update(ref float elapsedTime);

        /// <summary>
        /// Drops the references held by the state so it can be reused or collected
        /// </summary>
        void GCFlush();
    }
}
