/*
 * Read-only view of one leaderboard entry: its board, the player's name and platform, the rank and
 * value, and the scorer's profile and picture.
 */
using Bellalin.Common.Models.Network.Graphics;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.PlatformServices;

namespace Bellalin.Common.Models.Stats
{
	/// <summary>
	/// One leaderboard entry.
	/// </summary>
	public interface IScore
	{
		ScoreboardId ScoreboardId { get; }
		string PlayerName { get; }
		int Rank { get; }
		int CharacterIndex { get; }
		int Value { get; }
		PlatformServicesType PlatformType { get; }
		IPlayerProfile PlayerProfile { get; }
		IPicture ProfilePicture { get; }
	}
}
