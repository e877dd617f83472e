namespace Bellalin.Common.Models.Reports
{
	/// <summary>
	/// Crash reports kept on the machine.
	/// </summary>
	public static class LocalCrashRepository
	{
		/// <summary>
		/// Set for expo (show floor) builds: a logged message containing "Exception triggered" is
		/// then reported even when it was logged as a plain message or warning.
		/// </summary>
		public static bool UseExpoOverrides { get; set; }
	}
}
