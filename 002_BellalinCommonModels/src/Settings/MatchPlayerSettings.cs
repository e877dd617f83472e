namespace Bellalin.Common.Models.Settings {
	using Bellalin.Common.Models.Players.Profiles;

	/// <summary>
	/// How many players a mode takes and whether it is played with others.
	/// </summary>
	public sealed class MatchPlayerSettings {
		private readonly bool joinInProgressSupported;

		public MatchPlayerSettings(int minPlayers, int maxPlayers, bool joinInProgressSupported) {
			this.MinPlayers = minPlayers;
			this.MaxPlayers = maxPlayers;
			this.joinInProgressSupported = joinInProgressSupported;
		}

		public int MinPlayers { get; private set; }

		public int MaxPlayers { get; private set; }

		/// <summary>
		/// Players can join a match already running: the mode allows it and the primary
		/// profile's edition includes it.
		/// </summary>
		public bool JoinInProgressSupported(IPlayerProfile primaryProfile) {
			return this.joinInProgressSupported && primaryProfile.Entitlement.CanJoinInProgress;
		}

		/// <summary>More than one player can take part.</summary>
		public bool IsMultiplayer {
			get { return this.MaxPlayers > 1; }
		}

		/// <summary>The multiplayer menu is offered before a match.</summary>
		public bool ShowMultiplayerMenu {
			get { return this.IsMultiplayer; }
		}

		/// <summary>The match is played in an online session; set when the session is made.</summary>
		public bool OnlineSession { get; set; }
	}
}
