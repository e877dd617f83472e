namespace Bellalin.Common.Models.Settings {
	/// <summary>
	/// How a board helps a player who falls behind: easier puzzles, delays before a reset, or
	/// extra blocks (factors 1 to 5).
	/// </summary>
	public enum RubberBandingType {
		None,
		SingleCell,
		AdjacentPieceOnly,
		PuzzleAndAnswerPairs,
		DelayBeforeResetSmall,
		DelayBeforeResetMedium,
		DelayBeforeResetBig,
		ExtraBlocksFactor1,
		ExtraBlocksFactor2,
		ExtraBlocksFactor3,
		ExtraBlocksFactor4,
		ExtraBlocksFactor5
	}
}
