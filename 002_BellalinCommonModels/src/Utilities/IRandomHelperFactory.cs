namespace Bellalin.Common.Models.Utilities
{
    /// <summary>
    /// Factory for a random number helper, saved serializable state.
    /// </summary>
    public interface IRandomHelperFactory
    {
        /// <summary>
        /// The latest incrementing seed from the random generator.
        /// </summary>
        /// <param name="getNewIfNeeded">Forces getting new incrementing seed if needed.</param>
        /// <returns>Current incrementing seed.</returns>
        int GetIncrementingSeed (bool getNewIfNeeded);

        /// <summary>
        /// Sets the random seed.
        /// </summary>
        /// <param name="incrementingSeed">Incrementing random value.</param>
        void SetIncrementingSeed(int incrementingSeed);

        /// <summary>
        /// Creates a new random seed.
        /// </summary>
        /// <returns>New random seed.</returns>
        int GetNewRandomSeed();
    }
}
