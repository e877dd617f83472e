namespace Bellalin.Common.Models.PlatformServices
{
	/// <summary>
	/// Runs platform work later on the game's own thread; the engine side provides it to the
	/// platform services.
	/// </summary>
	public interface IScheduler
	{
	}
}
