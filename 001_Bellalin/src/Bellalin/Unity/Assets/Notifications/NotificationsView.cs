using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.Resources;
using Bellalin.Unity.Assets.Resources;
using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets.Notifications
{
	/// <summary>
	/// Sits on the PopupCanvas and shows the queued notifications one at a time, oldest first,
	/// each in the NotificationText child for its Duration.
	/// </summary>
	public class NotificationsView : MonoBehaviour
	{
		private NotificationManager notificationManager;
		private TextMeshProUGUI notificationText;
		private float timeRemaining;

		/// <summary>
		/// Sent by GameView once the game is built.
		/// </summary>
		public void Initialize(NotificationManager notificationManager)
		{
			this.notificationManager = notificationManager;
			notificationText = transform.Find("NotificationText").GetComponent<TextMeshProUGUI>();
			notificationText.gameObject.SetActive(false);
		}

		public void Update()
		{
			if (notificationManager == null)
			{
				return;
			}

			if (timeRemaining > 0)
			{
				timeRemaining -= Time.deltaTime;
				if (timeRemaining > 0)
				{
					return;
				}

				notificationText.gameObject.SetActive(false);
			}

			// The next notification is taken off the queue as it is shown.
			if (notificationManager.Notifications.Count > 0)
			{
				Notification notification = notificationManager.Notifications[0];
				notificationManager.Notifications.RemoveAt(0);
				notificationText.text = TextOf(notification);
				notificationText.gameObject.SetActive(true);
				timeRemaining = notification.Duration;
			}
		}

		private static string TextOf(Notification notification)
		{
			switch (notification.NotificationType)
			{
				case NotificationType.HostChanged:
					return StringId.NotificationHostChanged.Localize(notification.PlayerName);
				case NotificationType.PlayerBooted:
					return StringId.NotificationPlayerBooted.Localize(notification.PlayerName);
				case NotificationType.PlayerRejected:
					return StringId.NotificationPlayerRejected.Localize();
				case NotificationType.PlayerUnreadied:
					return StringId.NotificationPlayerUnreadied.Localize(notification.PlayerName);
				default:
					return StringId.NotificationNotEnoughPlayers.Localize();
			}
		}
	}
}
