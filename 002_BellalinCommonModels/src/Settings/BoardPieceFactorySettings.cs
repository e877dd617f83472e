/*
 * Wraps a single integer setting, RowsAddedBetweenNewColors, taken from the constructor and
 * writable afterwards.
 */
namespace Bellalin.Common.Models.Settings {
	public sealed class BoardPieceFactorySettings {
		public BoardPieceFactorySettings(int rowsAddedBetweenNewColors) {
			this.RowsAddedBetweenNewColors = rowsAddedBetweenNewColors;
		}

		public int RowsAddedBetweenNewColors { get; set; }
	}
}
