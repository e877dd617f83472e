namespace Bellalin.Common.Models.Utilities
{
    using System;

    /// <summary>
    /// Random numbers: an instance for callers that take an IRandomHelper, and shared static
    /// helpers for effects that need no repeatable sequence.
    /// </summary>
    public class RandomHelper : IRandomHelper
    {
        /// <summary>
        /// One generator shared by everything that does not need its own seed.
        /// </summary>
        public static readonly Random SharedRandom = new Random();

        private readonly Random random;

        public RandomHelper()
        {
            this.random = new Random(GetNewRandomSeed());
        }

        public float Next()
        {
            return (float)this.random.NextDouble();
        }

        public int Next(int maxValue)
        {
            return this.random.Next(maxValue);
        }

        /// <summary>
        /// A float from min (inclusive) to max (exclusive), from the shared generator.
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            return SharedRandom.RandomBetween(min, max);
        }

        /// <summary>
        /// An integer from min to max, both inclusive, from the shared generator.
        /// </summary>
        public static int RandomBetweenInt(int min, int max)
        {
            return SharedRandom.Next(min, max + 1);
        }

        /// <summary>
        /// A fresh seed from the shared generator.
        /// </summary>
        public static int GetNewRandomSeed()
        {
            return SharedRandom.Next();
        }

        /// <summary>
        /// A generator whose sequence is fixed by the seed, so two machines given the same seed
        /// draw the same numbers.
        /// </summary>
        public static Random GetRandomFromSeed(int seed)
        {
            return new Random(seed);
        }
    }
}
