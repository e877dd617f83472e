namespace Bellalin.Common.Models.Tracing
{
    using System.Collections.Generic;
    using Bellalin.Common.Models.Reports;

    /// <summary>
    /// The game's trace log. Messages go to Writer when the filter of their component lets their
    /// level through; nothing is written until a writer is set.
    /// </summary>
    public static class Trace
    {
        private static readonly Dictionary<TraceComponent, TraceLevel> Filters = new Dictionary<TraceComponent, TraceLevel>();

        static Trace()
        {
            CrashReporters = new List<ICrashReporter>();
        }

        public static ITraceWriter Writer { get; set; }

        /// <summary>Whether traced events are also sent to analytics.</summary>
        public static bool UseAnalytics { get; set; }

        public static List<ICrashReporter> CrashReporters { get; set; }

        /// <summary>
        /// Lets errors, warnings and info through for every component; debug messages stay off.
        /// </summary>
        public static void DefineFilters()
        {
            Filters.Clear();
            foreach (TraceComponent component in System.Enum.GetValues(typeof(TraceComponent)))
            {
                Filters[component] = TraceLevel.Info;
            }
        }

        /// <summary>
        /// A component's filter is the most verbose level written for it: Error writes errors
        /// only, Warning adds warnings, Info adds info, Debug writes everything, None nothing.
        /// </summary>
        private static bool IsEnabled(TraceComponent component, TraceLevel level)
        {
            TraceLevel filter;
            if (!Filters.TryGetValue(component, out filter) || filter == TraceLevel.None || level == TraceLevel.None)
            {
                return false;
            }

            if (filter == TraceLevel.Debug)
            {
                return true;
            }

            return level != TraceLevel.Debug && level <= filter;
        }

        public static void WriteDebug(TraceComponent component, string message, params object[] args)
        {
            if (Writer != null && IsEnabled(component, TraceLevel.Debug))
            {
                Writer.WriteDebug(component, message, args);
            }
        }

        public static void WriteInfo(TraceComponent component, string message, params object[] args)
        {
            if (Writer != null && IsEnabled(component, TraceLevel.Info))
            {
                Writer.WriteInfo(component, message, args);
            }
        }

        public static void WriteWarning(TraceComponent component, string message, params object[] args)
        {
            if (Writer != null && IsEnabled(component, TraceLevel.Warning))
            {
                Writer.WriteWarning(component, message, args);
            }
        }

        public static void WriteError(TraceComponent component, string message, params object[] args)
        {
            if (Writer != null && IsEnabled(component, TraceLevel.Error))
            {
                Writer.WriteError(component, message, args);
            }
        }
    }
}
