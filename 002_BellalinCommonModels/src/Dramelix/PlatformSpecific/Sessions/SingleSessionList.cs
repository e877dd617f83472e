namespace Dramelix.PlatformSpecific.Sessions {
	using System;
	using Bellalin.Common.Models.Sessions;

	/// <summary>
	/// Single session lister.
	/// </summary>
	public class SingleSessionList : ISessionList {

		/// <summary>
		/// Initializes a new instance of the <see cref="Dramelix.PlatformSpecific.Sessions.SingleSessionList"/> class.
		/// </summary>
		/// <param name="sessionId">Session identifier.</param>
		public SingleSessionList(SessionId sessionId) {
			this.sessionId = sessionId;
		}
		/// <summary>
		/// Gets the current session.
		/// </summary>
		/// <value>The current session.</value>
		public int Current {
			get {
				// Counts the ids already handed out, so it is 0 before the first GetNextSessionId
				// and 1 after it.
				return currentSession;
			}
		}

		/// <summary>
		/// Gets the number of sessions.
		/// </summary>
		/// <value>The count.</value>
		public int Count {
			get {
				return 1;
			}
		}

		/// <summary>
		/// Gets the next session identifier.
		/// </summary>
		/// <returns><c>true</c>, if session identifier was gotten, <c>false</c> otherwise.</returns>
		/// <param name="sessionId">Session identifier.</param>
		public bool GetNextSessionId(out SessionId sessionId) {
			// Hands out the single stored id exactly once, then returns false with SessionId.Empty
			// until Reset is called.
			if (currentSession >= Count) {
				sessionId = SessionId.Empty;
				return false;
			}

			sessionId = this.sessionId;
			currentSession++;
			return true;
		}

		/// <summary>
		/// Reset this instance.
		/// </summary>
		public void Reset () {
			// Rewinds the list so the same single id can be returned again.
			currentSession = 0;
		}

		int currentSession = 0;
		SessionId sessionId;
	}
}
