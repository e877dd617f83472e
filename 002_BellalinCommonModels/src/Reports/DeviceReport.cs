#region

using System.Runtime.Serialization;

#endregion

namespace Bellalin.Common.Models.Reports {
    /// <summary>
    /// The device a crash report came from; CrashReport.DeviceReportId refers to its Id.
    /// </summary>
    [DataContract]
    public class DeviceReport {
        #region Public Properties

        public int Id { get; set; }

        #endregion
    }
}
