using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// Watches a board for a stalemate: blocks are left but none of them can be shot any more
    /// </summary>
    public class SimulationStalemate
    {
        /// <summary>
        /// Seconds to wait, once a check is queued, for missiles and new rows to settle
        /// </summary>
        private const float CheckDelay = 0.5f;

        private readonly IBoard board;
        private readonly ISettings settings;
        private float timeUntilCheck = -1f;

        public SimulationStalemate(IBoard board, ISettings settings)
        {
            this.board = board;
            this.settings = settings;
        }

        /// <summary>
        /// Gets whether the board is in a stalemate
        /// </summary>
        public bool IsStalemate { get; private set; }

        /// <summary>
        /// Asks for the board to be checked once it settles
        /// </summary>
        public void QueueStalemateCheck()
        {
            timeUntilCheck = CheckDelay;
        }

        /// <summary>
        /// Clears the stalemate
        /// </summary>
        public void Reset()
        {
            IsStalemate = false;
            timeUntilCheck = -1f;
        }

        public void Update(float elapsedTime)
        {
            if (timeUntilCheck < 0f)
                return;

            timeUntilCheck -= elapsedTime;
            if (timeUntilCheck > 0f || board.HasMissiles || board.IsAddingRows)
                return;

            timeUntilCheck = -1f;
            IsStalemate = !board.IsEmpty && !board.HasSmashableBlockInColumns();
        }
    }
}
