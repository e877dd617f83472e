namespace Bellalin.Common.Models.Utilities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Helpers on System.Random.
    /// </summary>
    public static class RandomExtensions
    {
        /// <summary>
        /// A float from min (inclusive) to max (exclusive).
        /// </summary>
        public static float RandomBetween(this Random random, float min, float max)
        {
            return min + ((float)random.NextDouble() * (max - min));
        }

        /// <summary>
        /// Puts the list in a random order, each order equally likely.
        /// </summary>
        public static void Shuffle<T>(this Random random, IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }
    }
}
