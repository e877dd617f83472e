namespace Bellalin.Common.Models.Bragging
{
	/// <summary>
	/// Turns a brag into what the platform shares; the engine side provides it to the platform
	/// services.
	/// </summary>
	public interface IBragResolver
	{
	}
}
