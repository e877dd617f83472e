namespace Bellalin.Common.Models.Settings {
	/// <summary>
	/// The family of puzzles a match draws from; each has its own index map of puzzle data.
	/// </summary>
	public enum PuzzleFormat {
		Story,
		StoryInfinipuzzle,
		Practice,
		DifficultPracticePuzzles,
		Freeplay,
		Multiplayer,
		Matchup,
		TugOfWar
	}
}
