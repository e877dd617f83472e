namespace Bellalin.Common.Models.Stats
{
	/// <summary>
	/// How long a stat's value lasts: reset each round, reset each match, or kept for the profile's
	/// lifetime (and saved).
	/// </summary>
	public enum StatLifetimeType
	{
		Unknown,
		Round,
		Match,
		Lifetime
	}
}
