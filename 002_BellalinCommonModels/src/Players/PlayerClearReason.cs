namespace Bellalin.Common.Models.Players
{
	/// <summary>
	/// Why a player's (or brain's) transient input state is being cleared.
	/// </summary>
	public enum PlayerClearReason
	{
		RoundChange,
		ForRespawn,
		SegmentCleared
	}
}
