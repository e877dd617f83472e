namespace Bellalin.Common.Models.Resources
{
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Stats;

    /// <summary>
    /// The texts that name game values.
    /// </summary>
    public static class StringIdHelper
    {
        /// <summary>The name of a modifier.</summary>
        public static StringId ToStringId(ConfigurationModifier modifier)
        {
            return ConfigurationModifierDescription.GetDisplayString(modifier);
        }

        /// <summary>
        /// The name of a scoreboard scope. The string tables hold no names for the scopes, so the
        /// subtitle stays empty.
        /// </summary>
        public static StringId ToStringId(this ScoreboardType scoreboardType)
        {
            return StringId.Empty;
        }

        /// <summary>
        /// Gives the text id of a value that has one: a text id itself or a modifier.
        /// </summary>
        public static bool TryGetStringId(object value, out StringId stringId)
        {
            if (value is StringId)
            {
                stringId = (StringId)value;
                return true;
            }

            if (value is ConfigurationModifier)
            {
                stringId = ToStringId((ConfigurationModifier)value);
                return true;
            }

            stringId = StringId.Unknown;
            return false;
        }
    }
}
