/*
 * Tells the rest of the game which StatType to count each match event under. Settings starts every
 * mode with TotalPlaytime and BlockSmashed set. Some modes then set ScoreInRound or
 * ResetsInSession, so every other event keeps its default.
 */
namespace Bellalin.Common.Models.Settings {
	using Bellalin.Common.Models.Stats;

	/// <summary>
	/// The stats a mode counts its events in. A mode that does not keep one of them uses
	/// StatType.Invalid there.
	/// </summary>
	public sealed class MatchStatSettings {
		/// <summary>
		/// Marathon, Heartbeat and Infinipuzzle each point this at their own score stat.
		/// </summary>
		public StatType ScoreInRound { get; set; }
		public StatType ScoreBeforeMismatch { get; set; }
		public StatType SegmentsClearedInRound { get; set; }
		public StatType TotalSegmentsCleared { get; set; }
		public StatType AllBlocksCleared { get; set; }
		public StatType AllBlocksClearedBeforeMismatch { get; set; }
		public StatType TotalAllBlocksCleared { get; set; }
		public StatType TripletMade { get; set; }
		public StatType TripletMissed { get; set; }
		public StatType TripletStreak { get; set; }
		public StatType TripletStreakBeforeMismatch { get; set; }
		public StatType WildcardTriplets { get; set; }
		public StatType WildcardTripletsBeforeMismatch { get; set; }
		public StatType WildcardSmashed { get; set; }
		/// <summary>
		/// For every mode Settings builds, this is MatchScore.
		/// </summary>
		public StatType BlockSmashed { get; set; }
		public StatType ResetsInRound { get; set; }
		/// <summary>
		/// PuzzleRace and TugOfWar each point this at their own stat.
		/// </summary>
		public StatType ResetsInSession { get; set; }
		public StatType TotalResets { get; set; }
		public StatType TotalResetseBeforeSolving { get; set; }
		public StatType TotalPlaytime { get; set; }
	}
}
