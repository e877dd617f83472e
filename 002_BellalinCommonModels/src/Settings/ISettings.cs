namespace Bellalin.Common.Models.Settings {
	using System.Globalization;
	using Bellalin.Common.Models.Games.Modes;
	using Bellalin.Common.Models.Players;

	/// <summary>
	/// Everything the game is tuned with: the platform's settings, the modes and the mode being
	/// played, the puzzle chosen, and the timings of boards, blocks, players and menus.
	/// </summary>
	public interface ISettings {
		GameServiceSettings GameServiceSettings { get; }

		/// <summary>Every mode's settings, indexed by ModeType.</summary>
		MatchModeSettings[] MatchModesAvailable { get; }

		/// <summary>The mode being played; one of MatchModesAvailable or a story level's own.</summary>
		MatchModeSettings MatchModeSettings { get; set; }

		/// <summary>The players of the mode being played.</summary>
		MatchPlayerSettings MatchPlayerSettings { get; }

		PuzzleSettings PuzzleSettings { get; set; }

		ModeType[] SinglePlayerModes { get; }
		ModeType[] MultiPlayerModes { get; }
		ModeType[] OnlineMultiPlayerModes { get; }

		AvatarType[] AvatarsAvailable { get; }
		int[] AvatarsAvailableInts { get; }

		CultureInfo[] SupportedCultures { get; }

		ExpoSettings ExpoSettings { get; }
		AttractSettings AttractSettings { get; }
		AudioSettings AudioSettings { get; }
		BlockSettings BlockSettings { get; }
		BoardSettings BoardSettings { get; }
		ConfiguringSettings ConfiguringSettings { get; }
		LocalPlayerSettings LocalPlayerSettings { get; }
		MatchSettings MatchSettings { get; }
		/// <summary>The clock of the round; replaced by the host's when joining a match in progress.</summary>
		RoundSettings RoundSettings { get; set; }
		ShipSettings ShipSettings { get; }
		ShockWaveSettings ShockWaveSettings { get; }
		SimulationSettings SimulationSettings { get; }

		/// <summary>Builds every mode's settings afresh, dropping changes made while playing.</summary>
		void CreateMatchModeSettings();

		/// <summary>Turns on the unattended show behaviour.</summary>
		void SetToExpoMode();

		/// <summary>Marks the modifiers the host has not unlocked as locked in the mode being played.</summary>
		void DisableLockedModifiers(uint unlockedModifiers);
	}
}
