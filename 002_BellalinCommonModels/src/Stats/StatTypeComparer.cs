using System.Collections.Generic;

namespace Bellalin.Common.Models.Stats
{
    /// <summary>
    /// Compares stat types by value with no boxing, for dictionaries keyed by StatType.
    /// </summary>
    public class StatTypeComparer : IEqualityComparer<StatType>
    {
        public static readonly StatTypeComparer Instance = new StatTypeComparer();

        public bool Equals(StatType x, StatType y)
        {
            return x == y;
        }

        public int GetHashCode(StatType obj)
        {
            return (int)obj;
        }
    }
}
