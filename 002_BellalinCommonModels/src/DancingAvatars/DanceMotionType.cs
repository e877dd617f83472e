namespace Bellalin.Common.Models.DancingAvatars
{
	/// <summary>
	/// The dance moves an avatar can perform.
	/// </summary>
	public enum DanceMotionType
	{
		MarchStandard,
		RobotStandard,
		SilhouetteStandard
	}
}
