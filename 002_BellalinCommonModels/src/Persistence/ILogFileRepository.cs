namespace Bellalin.Common.Models.Persistence
{
	/// <summary>
	/// Where the platform keeps the game's log files.
	/// </summary>
	public interface ILogFileRepository
	{
	}
}
