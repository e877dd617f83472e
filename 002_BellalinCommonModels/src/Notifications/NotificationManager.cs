using System.Collections.Generic;

namespace Bellalin.Common.Models.Notifications
{
	/// <summary>
	/// Queues notifications in the order they arrive, for a view to show.
	/// </summary>
	public class NotificationManager : INotificationManager
	{
		private readonly List<Notification> notifications = new List<Notification>();

		public IList<Notification> Notifications
		{
			get { return notifications; }
		}

		public void AddNotification(Notification notification)
		{
			notifications.Add(notification);
		}

		public void Clear()
		{
			notifications.Clear();
		}
	}
}
