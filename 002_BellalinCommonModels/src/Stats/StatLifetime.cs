/*
 * Marks a field with how long its stat lasts; the parameterless form records
 * StatLifetimeType.Unknown.
 */
using System;

namespace Bellalin.Common.Models.Stats
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class StatLifetime : Attribute
    {
        public readonly StatLifetimeType Lifetime;

        public StatLifetime()
        {
            Lifetime = StatLifetimeType.Unknown;
        }

        public StatLifetime(StatLifetimeType type)
        {
            Lifetime = type;
        }
    }
}
