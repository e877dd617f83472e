namespace Bellalin.Common.Models.Notifications
{
	/// <summary>
	/// A short message for the players, about a player (by name) or the whole lobby, shown for
	/// Duration seconds.
	/// </summary>
	public class Notification
	{
		public Notification(NotificationType notificationType, string playerName, float duration)
		{
			NotificationType = notificationType;
			PlayerName = playerName;
			Duration = duration;
		}

		public NotificationType NotificationType { get; private set; }

		/// <summary>
		/// The player the message is about; null when it is about nobody in particular.
		/// </summary>
		public string PlayerName { get; private set; }

		public float Duration { get; private set; }
	}
}
