namespace Bellalin.Common.Models.Players
{
	/// <summary>
	/// Who occupies a seat. None is 0. Local through Network are the seats that play, with the
	/// robots declared contiguously between them (see PlayerTypeExtensions); RobotBeginner is 2,
	/// the lobby steps stronger robots down to it.
	/// </summary>
	public enum PlayerType
	{
		None = 0,
		Local = 1,
		RobotBeginner = 2,
		RobotEasy = 3,
		RobotMedium = 4,
		RobotHard = 5,
		RobotNightmare = 6,
		Network = 7,
		Closed = 8,
		Service = 9,
		ANDROID_USER = 10
	}
}
