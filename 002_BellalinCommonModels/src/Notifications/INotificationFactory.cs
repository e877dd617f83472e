using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Notifications
{
	/// <summary>
	/// Makes the notifications sessions and the lobby show.
	/// </summary>
	public interface INotificationFactory
	{
		Notification CreateHostChangedNotification(IPlayer newHost);
		Notification CreatePlayerBootedNotification(IPlayer player);
		Notification CreatePlayerRejectedNotification();
		Notification CreatePlayerUnreadiedNotification(IPlayer player);
		Notification CreateNotEnoughPlayersNotification();
	}
}
