namespace Bellalin.Common.Models.Settings {
	using System;
	using System.Collections.Generic;
	using Bellalin.Common.Models.PuzzleMode;
	using Bellalin.Common.Models.PuzzleMode.Cutscenes;

	/// <summary>
	/// The puzzle being played: the story level chosen (if any), the puzzle id and, for modes
	/// that add puzzle segments as they go, the ids of the segments still on the boards.
	/// </summary>
	public class PuzzleSettings {
		/// <summary>The level index the practice puzzle of a world has.</summary>
		public const int PracticePuzzleLevelIndex = 99;

		/// <summary>How much harder each new puzzle segment may be, on the 0 to 1 scale.</summary>
		private const float DifficultyStep = 0.05f;

		public PuzzleSettings() {
			this.AllPuzzleIds = new List<int>();
			this.ResetPuzzleDifficulty();
		}

		public PuzzleFormat PuzzleFormat { get; set; }

		public int PuzzleId { get; set; }

		/// <summary>Segment ids from PuzzleFloor on; AllPuzzleIds[0] is segment PuzzleFloor.</summary>
		public List<int> AllPuzzleIds { get; private set; }

		/// <summary>The number of the oldest segment whose id is still kept.</summary>
		public int PuzzleFloor { get; set; }

		/// <summary>The number the next segment gets.</summary>
		public int PuzzlePosition {
			get { return this.PuzzleFloor + this.AllPuzzleIds.Count; }
		}

		/// <summary>The band, from 0 to 1, the puzzles are drawn from.</summary>
		public float MinimumPuzzleDifficulty { get; set; }

		public float MaximumPuzzleDifficulty { get; set; }

		public RubberBandingType RubberBandingOverrideForPracticePuzzles { get; set; }

		/// <summary>The story world being played, or null outside story mode.</summary>
		public World SelectedWorld { get; set; }

		public int SelectedLevelIndex { get; set; }

		public bool IsPracticePuzzle {
			get { return this.SelectedWorld != null && this.SelectedLevelIndex == PracticePuzzleLevelIndex; }
		}

		public int SelectedLevelId {
			get {
				return this.IsPracticePuzzle
					? this.SelectedWorld.PracticePuzzleInfo.Level.Id
					: this.SelectedWorld.Levels[this.SelectedLevelIndex].LevelIdWithOverride;
			}
		}

		public bool IsBossBattle {
			get {
				return this.SelectedWorld != null && !this.IsPracticePuzzle &&
					this.SelectedWorld.Levels[this.SelectedLevelIndex].LevelType == LevelType.BossBattle;
			}
		}

		/// <summary>The cutscenes of the level being played; none outside story levels.</summary>
		public Cutscene[] SelectedLevelCutscenes {
			get {
				return this.SelectedWorld == null || this.IsPracticePuzzle
					? new Cutscene[0]
					: this.SelectedWorld.Levels[this.SelectedLevelIndex].Cutscenes;
			}
		}

		/// <summary>
		/// Makes the next puzzle harder: the easiest difficulty allowed rises one step, up to the
		/// hardest.
		/// </summary>
		public void IncrementPuzzleDifficulty() {
			this.MinimumPuzzleDifficulty = Math.Min(this.MinimumPuzzleDifficulty + DifficultyStep, this.MaximumPuzzleDifficulty);
		}

		/// <summary>
		/// Lets the puzzles be drawn from the whole difficulty range again.
		/// </summary>
		public void ResetPuzzleDifficulty() {
			this.MinimumPuzzleDifficulty = 0f;
			this.MaximumPuzzleDifficulty = 1f;
		}
	}
}
