/*
 * Declares a tracing contract with one write method per severity, each taking a component, a
 * message text and a params array of extra values.
 */
namespace Bellalin.Common.Models.Tracing
{
    public interface ITraceWriter
    {
        #region Methods

        void WriteDebug(TraceComponent component, string message, params object[] args);

        void WriteInfo(TraceComponent component, string message, params object[] args);

        void WriteWarning(TraceComponent component, string message, params object[] args);

        void WriteError(TraceComponent component, string message, params object[] args);
        #endregion
    }
}
