namespace Bellalin.Common.Models.Notifications
{
	/// <summary>
	/// Which generic popup an event is about. The code names no kinds yet.
	/// </summary>
	public enum GenericPopupType
	{
	}
}
