namespace Bellalin.Common.Models.Players.History
{
	/// <summary>
	/// A history byte: the kind sits in the Payload (high) bits and a small value (column, row
	/// count, flag, score or player position) in the Position (low) bits. None (0) marks an empty
	/// entry.
	/// </summary>
	public enum HistoryType
	{
		None = 0x00,
		Move = 0x10,
		MoveAndFire = 0x20,
		MoveAndMiss = 0x30,
		MoveAndWhiff = 0x40,
		AddRows = 0x50,
		PlayerDefeated = 0x60,
		BonusCheckpoint = 0x70,
		NewActingPlayer = 0x80,
		InitialInfo = 0x90,
		AddPuzzleSegment = 0xA0,
		ResetPuzzle = 0xB0,

		Position = 0x0F,
		Payload = 0xF0
	}
}
