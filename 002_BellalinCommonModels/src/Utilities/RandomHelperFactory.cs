namespace Bellalin.Common.Models.Utilities
{
    /// <summary>
    /// Hands out the seeds of one player's random generators. The seeds follow from one
    /// incrementing seed, so machines that share it (sent with the round start) build the same
    /// pieces and moves. A seed of 0 means none is set: one is then drawn when first needed, so
    /// players given 0 get boards of their own.
    /// </summary>
    public class RandomHelperFactory : IRandomHelperFactory
    {
        private int incrementingSeed;

        public int GetIncrementingSeed(bool getNewIfNeeded)
        {
            while (this.incrementingSeed == 0 && getNewIfNeeded)
            {
                this.incrementingSeed = RandomHelper.GetNewRandomSeed();
            }

            return this.incrementingSeed;
        }

        public void SetIncrementingSeed(int incrementingSeed)
        {
            this.incrementingSeed = incrementingSeed;
        }

        /// <summary>
        /// The current incrementing seed, which then moves on by one (past 0).
        /// </summary>
        public int GetNewRandomSeed()
        {
            int seed = this.GetIncrementingSeed(true);
            this.incrementingSeed = unchecked(seed + 1);
            if (this.incrementingSeed == 0)
            {
                this.incrementingSeed = 1;
            }

            return seed;
        }
    }
}
