namespace Bellalin.Unity.Assets.Resources.Lobby
{
	/// <summary>
	/// The scenes (levels) in the build, by their index; 0 is the start scene with the splash.
	/// </summary>
	public enum Level
	{
		Menu = 1
	}
}
