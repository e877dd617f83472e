namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// One step an avatar on the story map carries out
    /// </summary>
    public interface IOverworldState
    {
        /// <summary>
        /// Gets what the step is
        /// </summary>
        OverworldState Id { get; }

        /// <summary>
        /// Gets or sets whether the step is over; setting it ends the step early
        /// </summary>
        bool IsComplete { get; set; }

        /// <summary>
        /// Called when the step starts
        /// </summary>
        void Enter();

        /// <summary>
        /// Advances the step
        /// </summary>
        void Update(float elapsedTime);

        /// <summary>
        /// Called by the view when it has finished drawing one leg of a move
        /// </summary>
        void Refresh();
    }
}
