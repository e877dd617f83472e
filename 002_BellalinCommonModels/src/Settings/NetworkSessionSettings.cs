namespace Bellalin.Common.Models.Settings {
	using Bellalin.Common.Models.Games.Modes;
	using Bellalin.Common.Models.Sessions;

	/// <summary>
	/// The settings of an online session that the host shares with the other machines.
	/// </summary>
	public sealed class NetworkSessionSettings {
		public NetworkSessionSettings(int maxTotalPlayers, ModeType modeType, SessionPrivacy sessionPrivacy, bool treatBotSlotsAsClosed, string version, bool versionMismatch) {
			this.MaxTotalPlayers = maxTotalPlayers;
			this.ModeType = modeType;
			this.SessionPrivacy = sessionPrivacy;
			this.TreatBotSlotsAsClosed = treatBotSlotsAsClosed;
			this.Version = version;
			this.VersionMismatch = versionMismatch;
		}

		public int MaxTotalPlayers { get; private set; }

		public ModeType ModeType { get; private set; }

		public SessionPrivacy SessionPrivacy { get; private set; }

		/// <summary>Robot slots count as closed, so no one can join them.</summary>
		public bool TreatBotSlotsAsClosed { get; private set; }

		/// <summary>The matchmaking version of the machine that sent the settings.</summary>
		public string Version { get; private set; }

		/// <summary>The sender found that its version differs from the session's.</summary>
		public bool VersionMismatch { get; private set; }
	}
}
