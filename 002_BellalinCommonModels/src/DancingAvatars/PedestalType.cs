namespace Bellalin.Common.Models.DancingAvatars
{
	/// <summary>
	/// The podium step an avatar stands on after a match, by finishing place.
	/// </summary>
	public enum PedestalType
	{
		First,
		Second,
		Third,
		Fourth
	}
}
