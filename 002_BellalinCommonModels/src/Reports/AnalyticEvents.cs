#region

using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace Bellalin.Common.Models.Reports {
    /// <summary>
    /// The analytic events recorded and not yet uploaded; the list is serialized as a whole.
    /// </summary>
    [DataContract]
    public class AnalyticEvents {
        public AnalyticEvents() {
            Events = new List<AnalyticEvent>();
        }

        #region Public Properties

        [DataMember]
        public List<AnalyticEvent> Events { get; set; }

        #endregion
    }
}
