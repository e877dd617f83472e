/*
 * Records named analytics events in memory, each tagged with the current user id and session id.
 * The static constructor runs once and creates the event collection. It starts UniqueId from
 * Guid.Empty and gives the process a new random SessionId. AddEvent then appends to that
 * collection unless DisableAnalytics is set.
 */
#region

using System;
using System.Diagnostics;
using System.Runtime.Serialization;

#endregion

namespace Bellalin.Common.Models.Reports {
    [DataContract]
    public class AnalyticEvent {
        #region Public Properties

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public DateTime Time { get; set; }

        [DataMember]
        public string SessionId { get; set; }

        #endregion
    }

    public static class Analytics {
        #region Static constructor

        static Analytics() {
            Events = new AnalyticEvents();
            UniqueId = Guid.Empty.ToString();
            SessionId = Guid.NewGuid().ToString();
            DisableAnalytics = false;
        }

        #endregion

        #region Public Properties

        public static string UniqueId { get; set; }

        public static string SessionId { get; set; }

        public static AnalyticEvents Events { get; set; }

        public static bool DisableAnalytics { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Calls to this method are removed at compile time unless TRACE is defined where they are
        /// made. The name is a format string filled from args, so a format item with too few args
        /// throws FormatException. Time is local clock time.
        /// </summary>
        [Conditional("TRACE")]
        public static void AddEvent(string name, params object[] args) {
            if (!DisableAnalytics) {
                Events.Events.Add(
                    new AnalyticEvent {
                        Name = string.Format(name, args),
                        Time = DateTime.Now,
                        UserId = UniqueId,
                        SessionId = SessionId
                    });
            }
        }

        #endregion
    }
}
