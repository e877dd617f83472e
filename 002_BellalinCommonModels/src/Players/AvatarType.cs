namespace Bellalin.Common.Models.Players
{
	/// <summary>
	/// The playable characters. The twelve rulers are 0 to 11 (UnlockableSettings scans that range,
	/// the arcade leaderboard picks one with "% 12"); GrayBlob and the rest follow.
	/// </summary>
	public enum AvatarType
	{
		GoblinKing = 0,
		LichKing = 1,
		JungleKing = 2,
		SausageKing = 3,
		QueenBee = 4,
		QueenOfTheNile = 5,
		SeaQueen = 6,
		SnowQueen = 7,
		DancingQueen = 8,
		HomecomingKing = 9,
		QueenOfHearts = 10,
		TheKing = 11,
		GrayBlob = 12,
		Seagull,
		Ambient,
		Infrared,
		RadioWaves,
		Rainbow,
		SolarFlare,
		Starlight,
		Ultraviolet,
		XRays,
		TV,
		Night,
		Party,
		Evolution
	}
}
