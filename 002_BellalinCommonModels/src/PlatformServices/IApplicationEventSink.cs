namespace Bellalin.Common.Models.PlatformServices
{
	/// <summary>
	/// A platform part that is told when the application goes into or comes back from the
	/// background.
	/// </summary>
	public interface IApplicationEventSink
	{
		void SetIsApplicationPaused(bool isPaused);
	}
}
