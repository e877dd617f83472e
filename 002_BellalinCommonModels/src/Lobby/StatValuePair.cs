/*
 * Groups a display label, the stat it shows and the format string for its value into one plain
 * value type.
 */
namespace Bellalin.Common.Models.Lobby {
    using Resources;
    using Stats;

    public struct StatValuePair {
        public StringId Label;
        public StatType Stat;
        public StringId StatFormat;

        public StatValuePair(StringId label, StatType stat, StringId format) {
            this.Label = label;
            this.Stat = stat;
            this.StatFormat = format;
        }
    }
}
