namespace Bellalin.Common.Models.Players
{
	/// <summary>
	/// Where a seat stands in the lobby: waiting to confirm, confirmed (Ready), or playing.
	/// </summary>
	public enum PlayerState
	{
		Waiting,
		Ready,
		Active
	}
}
