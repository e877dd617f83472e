#region

using System.Runtime.Serialization;

#endregion

namespace Bellalin.Common.Models.Reports {
    /// <summary>
    /// The screen a crash report came from; CrashReport.ScreenReportId refers to its Id.
    /// </summary>
    [DataContract]
    public class ScreenReport {
        #region Public Properties

        public int Id { get; set; }

        #endregion
    }
}
