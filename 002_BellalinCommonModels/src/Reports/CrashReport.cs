/*
 * Holds the data gathered for one crash, in a form DataContractSerializer can write. It runs from
 * the log bytes and stack trace to the version strings and the related device and screen reports.
 */
#region

using System;
using System.Runtime.Serialization;

#endregion

namespace Bellalin.Common.Models.Reports {
    [DataContract]
    public class CrashReport {
        #region Public Properties

        /// <summary>
        /// These three ids carry no DataMember attribute, so data-contract serialization skips them
        /// and they come back as zero after a round trip.
        /// </summary>
        public int Id { get; set; }
        public int DeviceReportId { get; set; }
        public int ScreenReportId { get; set; }

        [DataMember]
        public byte[] LogFileData { get; set; }

        [DataMember]
        public string Traces { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string StackTrace { get; set; }

        [DataMember]
        public string UnityVersion { get; set; }

        [DataMember]
        public string GameVersion { get; set; }

        [DataMember]
        public DateTime Time { get; set; }

        [DataMember]
        public string BugId { get; set; }

        [DataMember]
        public bool IsFixed { get; set; }

        [DataMember]
        public string UniqueIdentifier { get; set; }

        [DataMember]
        public virtual DeviceReport Device { get; set; }

        [DataMember]
        public virtual ScreenReport Screen { get; set; }

        #endregion
    }
}
