namespace Bellalin.Common.Models.DancingAvatars
{
	/// <summary>
	/// The face an avatar shows; Neutral is its resting face.
	/// </summary>
	public enum EmotionType
	{
		Neutral,
		Happy
	}
}
