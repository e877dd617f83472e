namespace Bellalin.Common.Models.PlatformServices
{
	/// <summary>
	/// A message box shown by the platform itself, over the game.
	/// </summary>
	public interface IPlatformDialog
	{
	}
}
