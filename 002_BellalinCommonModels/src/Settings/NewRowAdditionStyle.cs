namespace Bellalin.Common.Models.Settings {
	/// <summary>
	/// How a board adds puzzle segments after the first one.
	/// </summary>
	public enum NewRowAdditionStyle {
		/// <summary>Only the starting puzzle.</summary>
		None,
		/// <summary>Small puzzles keep coming until the match limit is reached.</summary>
		BurstOfSmallPuzzlesUntilLimit,
		/// <summary>Small puzzles keep coming without end.</summary>
		BurstOfSmallPuzzlesInfinite,
		/// <summary>Segments are pushed between the players' boards.</summary>
		TugOfWar
	}
}
