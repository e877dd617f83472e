/*
 * Enumerates trace severities; None is zero, and Info has the highest value.
 */
namespace Bellalin.Common.Models.Tracing
{
    public enum TraceLevel 
    {
        None,
        Debug,
        Error,
        Warning,
        Info
    }
}
