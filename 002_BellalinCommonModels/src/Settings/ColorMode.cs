namespace Bellalin.Common.Models.Settings {
	/// <summary>
	/// How block colours are drawn. Saved in two bits, so the values stay 0 to 3 in this order.
	/// </summary>
	public enum ColorMode {
		Normal,
		ColorBlindMode1,
		ColorBlindMode2,
		HighContrast
	}
}
