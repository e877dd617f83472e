using Bellalin.Common.Models.Tracing;

namespace Bellalin.Unity.Assets
{
    /// <summary>
    /// Short logging calls for the Unity side, written to the game's trace.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Logs a failure that the game carries on from, as an error with the formatted message.
        /// </summary>
        public static void Exception(string format, params object[] args)
        {
            Trace.WriteError(TraceComponent.Error, format, args);
        }
    }
}
