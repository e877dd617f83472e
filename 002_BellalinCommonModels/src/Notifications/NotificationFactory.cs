using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Notifications
{
	/// <summary>
	/// Makes notifications that name the player concerned and last NotificationDuration seconds.
	/// </summary>
	public class NotificationFactory : INotificationFactory
	{
		public const float NotificationDuration = 3.0f;

		/// <summary>
		/// The settings are not needed for these messages; the constructor matches the engine's call.
		/// </summary>
		public NotificationFactory(ISettings settings)
		{
		}

		public Notification CreateHostChangedNotification(IPlayer newHost)
		{
			return new Notification(NotificationType.HostChanged, GetName(newHost), NotificationDuration);
		}

		public Notification CreatePlayerBootedNotification(IPlayer player)
		{
			return new Notification(NotificationType.PlayerBooted, GetName(player), NotificationDuration);
		}

		public Notification CreatePlayerRejectedNotification()
		{
			return new Notification(NotificationType.PlayerRejected, null, NotificationDuration);
		}

		public Notification CreatePlayerUnreadiedNotification(IPlayer player)
		{
			return new Notification(NotificationType.PlayerUnreadied, GetName(player), NotificationDuration);
		}

		public Notification CreateNotEnoughPlayersNotification()
		{
			return new Notification(NotificationType.NotEnoughPlayers, null, NotificationDuration);
		}

		private static string GetName(IPlayer player)
		{
			return player != null && player.Profile != null ? player.Profile.Name : null;
		}
	}
}
