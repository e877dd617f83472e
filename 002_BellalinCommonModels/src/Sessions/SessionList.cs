namespace Bellalin.Common.Models.Sessions
{
    using System;
    using System.IO;

    public class SessionList : ISessionList
    {
        /// <summary>
        /// The maximum number of known sessions stored in this list.
        /// </summary>
        private static readonly ushort MaxSessions = 10;

        private readonly SessionId[] sessions;
        private int currentSession;

        public SessionList(BinaryReader reader)
        {
            // Counts above MaxSessions are clamped, so with a stored count of 12 only 10 ids are
            // read and the last 2 remain unread in the stream.
            ushort count = Math.Min(reader.ReadUInt16(), SessionList.MaxSessions);
            this.sessions = new SessionId[count];

            for (int i = 0; i < count; i++)
            {
                this.sessions[i] = new SessionId(reader.ReadUInt64());
            }
        }

        #region ISessionList Members

        public int Current
        {
            get { return this.currentSession; }
        }

        /// <summary>
        /// Gets the next session id.
        /// </summary>
        /// <param name="sessionId">The sessions id.</param>
        /// <returns>
        /// False, if there are no other session ids.
        /// </returns>
        public bool GetNextSessionId(out SessionId sessionId)
        {
            // Once every id has been handed out, further calls keep returning false until Reset is
            // called.
            if (this.currentSession >= this.sessions.Length)
            {
                sessionId = SessionId.Empty;
                return false;
            }

            sessionId = this.sessions[this.currentSession];
            this.currentSession++;

            return true;
        }

        public int Count
        {
            get { return this.sessions.Length; }
        }

        /// <summary>
        /// Serializes the session ids.
        /// </summary>
        /// <param name="list">The session id list.</param>
        /// <param name="writer">The binary writer.</param>
        public static void Serialize(ISessionList list, BinaryWriter writer)
        {
            // The full list count is written even though at most MaxSessions ids follow; the
            // reader clamps the count to the same limit.
            writer.Write((UInt16)list.Count);

            int max = Math.Min(list.Count, (int)SessionList.MaxSessions);

            list.Reset();

            for (int i = 0; i < max; i++)
            {
                SessionId sessionId;
                // Reads from the start of the list, since the cursor was rewound above.
                if (list.GetNextSessionId(out sessionId))
                {
                    writer.Write(sessionId.NetworkId);
                }
            }

            // Rewinds the cursor so the enumeration done here does not leave the list exhausted
            // for other callers.
            list.Reset();
        }

        #endregion

        /// <summary>
        /// Resets this instance to its initial state.
        /// </summary>
        public void Reset()
        {
            this.currentSession = 0;
        }
    }
}
