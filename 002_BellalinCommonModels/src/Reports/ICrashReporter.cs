namespace Bellalin.Common.Models.Reports
{
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Tracing;

    /// <summary>
    /// Collects crash reports on one platform and sends them on.
    /// </summary>
    public interface ICrashReporter
    {
        string BuildVersion { get; set; }

        IPlayerProfile PrimaryUser { get; set; }

        PlatformServicesType PlatformServiceType { get; set; }

        void Setup();

        void RecordReport(TraceComponent component, string message, string stackTrace);

        /// <summary>Sends the recorded reports; immediately when asked, else when convenient.</summary>
        void PublishReports(bool immediately);
    }
}
