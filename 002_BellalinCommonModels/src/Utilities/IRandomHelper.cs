namespace Bellalin.Common.Models.Utilities
{
    /// <summary>
    /// Provides random number generation helpers.
    /// </summary>
    /// <remarks>
    /// Does not require setting a seed.
    /// </remarks>
    public interface IRandomHelper
    {
        /// <summary>
        /// A random floating point number, greater than or equal to 0 and less than 1.
        /// </summary>
        float Next();

        /// <summary>
        /// A number between 0 and the passed max value.
        /// </summary>
        /// <param name="maxValue">Upper bound for the generated number.</param>
        /// <returns>Random integer between 0 and the passed maximum.</returns>
        int Next(int maxValue);
    }
}
