namespace Bellalin.Common.Models.PlatformServices
{
	/// <summary>
	/// Makes the platform services for the platform the game runs on.
	/// </summary>
	public interface IPlatformServicesFactory
	{
		/// <summary>
		/// True when the platform could not be prepared before start-up.
		/// </summary>
		bool HasPreLoadError { get; }

		IPlatformServices CreatePlatformServices(string persistentDataPath, string temporaryDataPath);
	}
}
