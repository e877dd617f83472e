namespace Bellalin.Common.Models.Notifications
{
	/// <summary>
	/// The lobby and session events a notification reports.
	/// </summary>
	public enum NotificationType
	{
		HostChanged,
		PlayerBooted,
		PlayerRejected,
		PlayerUnreadied,
		NotEnoughPlayers
	}
}
