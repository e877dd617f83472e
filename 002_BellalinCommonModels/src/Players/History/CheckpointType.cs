namespace Bellalin.Common.Models.Players.History
{
	/// <summary>
	/// What a history checkpoint records: nothing beyond the acting player (None), a normal
	/// checkpoint, or one that also carries the pattern slots.
	/// </summary>
	public enum CheckpointType
	{
		None,
		Normal,
		Pattern
	}
}
